// Stand-in for Easy Save 2's ES2TypeManager: finds the ES2Type for a type (or a type hash). Every
// non-abstract ES2Type subclass with a public parameterless constructor, in the stand-in and in the
// assemblies that use it, is registered once on first use (and again when new assemblies have loaded).
using System;
using System.Collections.Generic;
using System.Reflection;

public static class ES2TypeManager
{
	static readonly Dictionary<Type, ES2Type> byType = new Dictionary<Type, ES2Type>();
	static readonly Dictionary<int, ES2Type> byHash = new Dictionary<int, ES2Type>();
	static int scannedAssemblyCount;

	public static ES2Type GetES2Type(Type type)
	{
		ES2Type found;
		if (!byType.TryGetValue(type, out found) && Scan())
		{
			byType.TryGetValue(type, out found);
		}
		return found;
	}

	public static ES2Type GetES2Type(int hash)
	{
		ES2Type found;
		if (!byHash.TryGetValue(hash, out found) && Scan())
		{
			byHash.TryGetValue(hash, out found);
		}
		return found;
	}

	/// <summary>Registers the ES2Types of all loaded assemblies that use the stand-in; false when nothing new was loaded.</summary>
	static bool Scan()
	{
		Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
		if (assemblies.Length == scannedAssemblyCount)
		{
			return false;
		}
		scannedAssemblyCount = assemblies.Length;
		Assembly own = typeof(ES2Type).Assembly;
		string ownName = own.GetName().Name;
		foreach (Assembly assembly in assemblies)
		{
			if (assembly != own && !References(assembly, ownName))
			{
				continue;
			}
			foreach (Type t in TypesOf(assembly))
			{
				if (t == null || t.IsAbstract || !typeof(ES2Type).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null)
				{
					continue;
				}
				ES2Type es2Type = (ES2Type)Activator.CreateInstance(t);
				if (!byType.ContainsKey(es2Type.type))
				{
					byType[es2Type.type] = es2Type;
					byHash[es2Type.hash] = es2Type;
				}
			}
		}
		return true;
	}

	static bool References(Assembly assembly, string name)
	{
		foreach (AssemblyName referenced in assembly.GetReferencedAssemblies())
		{
			if (referenced.Name == name)
			{
				return true;
			}
		}
		return false;
	}

	static Type[] TypesOf(Assembly assembly)
	{
		try
		{
			return assembly.GetTypes();
		}
		catch (ReflectionTypeLoadException e)
		{
			return e.Types;
		}
	}
}
