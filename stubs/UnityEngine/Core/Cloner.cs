// Part of the stand-in engine's Instantiate: copies a GameObject with its children and its
// components' fields, pointing references inside the copied tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly HashSet<string> engineFields = new HashSet<string> {
			"instanceId", "destroyed", "destroyPending", "owner", "awoken", "started", "children", "parentRef",
		};
		static readonly Assembly stubs = typeof(Cloner).Assembly;
		/// <summary>Returned for a value the engine doesn't copy: the copy keeps its own.</summary>
		static readonly object Keep = new object();

		internal static GameObject Clone(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool was = Engine.BuildingAsset;
			Engine.BuildingAsset = true;
			GameObject copy;
			try {
				copy = CopyTree(original, map);
			} finally {
				Engine.BuildingAsset = was;
			}
			foreach (var pair in map.ToList())
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, c.GetType(), map);
			copy.name = original.name + "(Clone)";
			Engine.SetAsset(copy, false);
			if (parent != null) {
				if (parent.gameObject.isAsset) Engine.SetAsset(copy, true);
				copy.transform.Link(parent);
			} else {
				Engine.AddRoot(copy);
			}
			if (copy.activeInHierarchy) Engine.HierarchyActiveChanged(copy, true);
			return copy;
		}

		static GameObject CopyTree(GameObject original, Dictionary<object, object> map)
		{
			var copy = new GameObject(original.name) { layer = original.layer, tag = original.tag };
			copy.activeSelfFlag = original.activeSelfFlag;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component c in original.components) {
				if (c is Transform || c.destroyed) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.Attach(copy);
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in original.transform.children) {
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				bool engineType = t.Assembly == stubs;
				foreach (FieldInfo f in t.GetFields(Fields)) {
					if (f.IsInitOnly || f.IsLiteral || engineFields.Contains(f.Name) && engineType) continue;
					if (!engineType && !Serialized(f)) continue;
					object v = CloneValue(f.GetValue(from), map, engineType);
					if (v != Keep) f.SetValue(to, v);
				}
			}
		}

		/// <summary>The engine keeps a script's public fields and [SerializeField] ones; others start afresh.</summary>
		static bool Serialized(FieldInfo f)
		{
			if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SerializeField");
		}

		static object CloneValue(object v, Dictionary<object, object> map, bool engineType)
		{
			if (v == null || v is string) return v;
			if (v.GetType().IsValueType) {
				// An engine struct (a Navigation, say) is copied with its references pointed at the copies.
				if (v.GetType().Assembly == stubs && !v.GetType().IsEnum) CopyFields(v, v, v.GetType(), map);
				return v;
			}
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is UnityEngine.Object) return v;
			if (v is Delegate) return null;
			Type type = v.GetType();
			if (type.Name.StartsWith("UnityEvent")) return Keep;
			if (v is Array array) {
				Type element = type.GetElementType();
				Array copy = Array.CreateInstance(element, array.Length);
				map[v] = copy;
				for (int i = 0; i < array.Length; i++) {
					object c = CloneValue(array.GetValue(i), map, engineType);
					copy.SetValue(c == Keep ? null : c, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(type);
				map[v] = list;
				if (!typeof(Delegate).IsAssignableFrom(type.GetGenericArguments()[0]))
					foreach (object item in (IList)v) {
						object c = CloneValue(item, map, engineType);
						list.Add(c == Keep ? null : c);
					}
				return list;
			}
			if (type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null) {
				object copy = Activator.CreateInstance(type);
				map[v] = copy;
				CopyFields(v, copy, type, map);
				return copy;
			}
			return engineType ? v : Keep;
		}
	}
}
