// Stand-in for Easy Save 2's ES2Reader: reads back the bytes an ES2Writer wrote (see ES2Writer for the format).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class ES2Reader : IDisposable
{
	public BinaryReader reader;

	ES2Reader(byte[] bytes)
	{
		reader = new BinaryReader(new MemoryStream(bytes, false), Encoding.UTF8);
	}

	public static ES2Reader Create(byte[] bytes, ES2Settings settings)
	{
		return new ES2Reader(bytes);
	}

	/// <summary>Reads the value written with this tag.</summary>
	public T Read<T>(string tag)
	{
		SeekTag(tag);
		return Read<T>();
	}

	/// <summary>Reads the next value.</summary>
	public T Read<T>()
	{
		Type type = typeof(T);
		if (type.IsEnum)
		{
			return (T)Enum.ToObject(type, reader.ReadInt32());
		}
		ES2Type es2Type = ES2TypeManager.GetES2Type(type);
		if (es2Type == null)
		{
			throw new NotSupportedException("ES2: no ES2Type for " + type.FullName);
		}
		return (T)es2Type.Read(this);
	}

	/// <summary>Reads the next value into an existing object through the given ES2Type.</summary>
	public void Read<T>(ES2Type type, object c)
	{
		type.Read(this, c);
	}

	public T[] ReadArray<T>(ES2Type type)
	{
		int count = ReadCount();
		if (typeof(T) == typeof(byte))
		{
			return (T[])(object)reader.ReadBytes(count);
		}
		T[] items = new T[count];
		for (int i = 0; i < count; i++)
		{
			items[i] = (T)type.Read(this);
		}
		return items;
	}

	public List<T> ReadList<T>()
	{
		int count = ReadCount();
		if (typeof(T) == typeof(byte))
		{
			return (List<T>)(object)new List<byte>(reader.ReadBytes(count));
		}
		List<T> items = new List<T>(count);
		for (int i = 0; i < count; i++)
		{
			items.Add(Read<T>());
		}
		return items;
	}

	public void Dispose()
	{
		reader.Dispose();
	}

	/// <summary>An item count; one that the remaining bytes cannot hold means the data is corrupt.</summary>
	int ReadCount()
	{
		int count = reader.ReadInt32();
		if (count < 0 || count > reader.BaseStream.Length - reader.BaseStream.Position)
		{
			throw new InvalidDataException("ES2: the data is corrupt (item count " + count + ")");
		}
		return count;
	}

	void SeekTag(string tag)
	{
		Stream s = reader.BaseStream;
		s.Position = 0;
		while (s.Position < s.Length)
		{
			string found = reader.ReadString();
			int length = reader.ReadInt32();
			if (length < 0)
			{
				throw new InvalidDataException("ES2: the data is corrupt (value length " + length + ")");
			}
			if (found == tag)
			{
				return;
			}
			s.Position += length;
		}
		throw new InvalidOperationException("ES2: tag \"" + tag + "\" does not exist in the data");
	}
}
