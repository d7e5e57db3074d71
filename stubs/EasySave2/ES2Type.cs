// Stand-in for Easy Save 2's ES2Type: the base of a type's writer/reader; subclasses with a public
// parameterless constructor are found by ES2TypeManager.
using System;
using UnityEngine;

public abstract class ES2Type
{
	/// <summary>Easy Save's own number for its built-in types; the stand-in's format does not use it.</summary>
	public byte key;
	/// <summary>A stable number for the type, written where a type must be found again on reading.</summary>
	public int hash;
	public Type type;

	public ES2Type(Type type)
	{
		this.type = type;
		hash = StableHash(type.FullName);
	}

	public abstract void Write(object data, ES2Writer writer);

	public abstract object Read(ES2Reader reader);

	/// <summary>Reads into an existing object; only types that override it support it.</summary>
	public virtual void Read(ES2Reader reader, object c)
	{
		throw new NotSupportedException("ES2: " + GetType().Name + " cannot read into an existing object");
	}

	/// <summary>A new instance to read into: a component on a new GameObject, or a plain new object.</summary>
	public static T GetOrCreate<T>()
	{
		if (typeof(Component).IsAssignableFrom(typeof(T)))
		{
			GameObject go = new GameObject(typeof(T).Name);
			return (T)(object)go.AddComponent(typeof(T));
		}
		return Activator.CreateInstance<T>();
	}

	static int StableHash(string s)
	{
		unchecked
		{
			int h = (int)2166136261;
			foreach (char ch in s)
			{
				h = (h ^ ch) * 16777619;
			}
			return h;
		}
	}
}
