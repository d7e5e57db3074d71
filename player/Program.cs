// The start: does the engine's part of starting the game (see README.md). Usage: Player; keys are
// read from standard input, one a line (an empty line is Enter, "click NAME" a mouse click).
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		var session = new Player.Session(Console.Out);
		session.Boot();
		string line;
		while (!session.Quit && (line = Console.In.ReadLine()) != null)
			if (!session.Key(line)) Console.Error.WriteLine("unknown key or object: " + line);
		return 0;
	}
}
