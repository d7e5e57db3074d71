// Stand-in for Easy Save 2's ES2Writer: writes values into an in-memory byte stream.
// Format: a tagged value is the tag (string), the value's byte length (int), then the value; an
// array or list is its count (int) then its items; an enum is its int value; any other value is
// written by the ES2Type that ES2TypeManager finds for its run-time type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class ES2Writer : IDisposable
{
	public BinaryWriter writer;
	public ES2Stream stream;

	ES2Writer()
	{
		stream = new ES2Stream();
		writer = new BinaryWriter(stream.memory, Encoding.UTF8, true);
	}

	public static ES2Writer Create(ES2Settings settings)
	{
		return new ES2Writer();
	}

	public void Write<T>(T param, string tag)
	{
		writer.Write(tag);
		long lengthAt = stream.memory.Position;
		writer.Write(0);
		Write(param);
		writer.Flush();
		long end = stream.memory.Position;
		stream.memory.Position = lengthAt;
		writer.Write((int)(end - lengthAt - sizeof(int)));
		writer.Flush();
		stream.memory.Position = end;
	}

	public void Write<T>(T param)
	{
		WriteValue(param, param == null ? typeof(T) : param.GetType());
	}

	/// <summary>Completes the written bytes (stream.ReadAllBytes then returns them).</summary>
	public void Save()
	{
		writer.Flush();
	}

	public void Dispose()
	{
		writer.Dispose();
	}

	void WriteValue(object value, Type type)
	{
		if (type.IsEnum)
		{
			writer.Write(Convert.ToInt32(value));
		}
		else if (type.IsArray)
		{
			WriteItems((IList)value, type.GetElementType());
		}
		else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			WriteItems((IList)value, type.GetGenericArguments()[0]);
		}
		else
		{
			ES2Type es2Type = ES2TypeManager.GetES2Type(type);
			if (es2Type == null)
			{
				throw new NotSupportedException("ES2: no ES2Type for " + type.FullName);
			}
			es2Type.Write(value, this);
		}
	}

	void WriteItems(IList items, Type itemType)
	{
		writer.Write(items.Count);
		if (items is byte[] bytes)
		{
			writer.Write(bytes);
			return;
		}
		if (items is List<byte> byteList)
		{
			writer.Write(byteList.ToArray());
			return;
		}
		foreach (object item in items)
		{
			WriteValue(item, itemType);
		}
	}
}
