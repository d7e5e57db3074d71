// The start: does the engine's part of starting the game (see README.md).
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
