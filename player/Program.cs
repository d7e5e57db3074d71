// The start: does the engine's part of starting the game (see README.md). Usage: Player <script>;
// keys are read from standard input, one a line (an empty line is Enter).
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length < 1) {
			Console.Error.WriteLine("usage: Player <script>");
			return 1;
		}
		var session = new Player.Session(Console.Out, args[0]);
		session.Boot();
		string line;
		while ((line = Console.In.ReadLine()) != null)
			if (!session.Key(line)) Console.Error.WriteLine("unknown key: " + line);
		return 0;
	}
}
