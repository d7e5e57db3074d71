// Stand-in for Easy Save 2's ES2Stream: the in-memory stream an ES2Writer writes into.
using System.IO;

public class ES2Stream
{
	internal readonly MemoryStream memory;

	internal ES2Stream()
	{
		memory = new MemoryStream();
	}

	internal ES2Stream(byte[] bytes)
	{
		memory = new MemoryStream(bytes, false);
	}

	/// <summary>All bytes written so far.</summary>
	public byte[] ReadAllBytes()
	{
		return memory.ToArray();
	}
}
