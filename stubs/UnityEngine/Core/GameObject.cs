// Stand-in for UnityEngine.GameObject: a named node of the object tree holding components,
// active or not; Find looks among the active objects of the scene by name or path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool dontDestroyOnLoad;
		/// <summary>A prefab (or part of one) held outside the scene: no life cycle runs on it.</summary>
		internal bool isAsset;
		Transform transformRef;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = StandIn.Engine.BuildingAsset;
			transformRef = new RectTransform();
			transformRef.Attach(this);
			this.components.Add(transformRef);
			if (!isAsset) StandIn.Engine.AddRoot(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return transformRef; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy {
			get {
				if (isAsset || destroyed) return false;
				for (Transform t = transformRef; t != null; t = t.parent)
					if (!t.gameObject.activeSelfFlag) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool before = activeInHierarchy;
			activeSelfFlag = value;
			bool after = activeInHierarchy;
			if (before != after) StandIn.Engine.HierarchyActiveChanged(this, after);
		}

		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return transformRef;
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			if (activeInHierarchy) StandIn.Engine.Wake(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && c); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && c); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && c).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && c).ToArray(); }

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeSelfFlag) yield break;
			yield return this;
			foreach (Transform child in transformRef.children.ToArray())
				foreach (GameObject g in child.gameObject.SelfAndDescendants(includeInactive))
					yield return g;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			// The object asked is searched even when inactive only with includeInactive, as in the engine.
			if (!includeInactive && !activeInHierarchy && !isAsset) return new Component[0];
			return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transformRef; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !(c is Object o && !o)) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { foreach (Component c in components.ToArray()) StandIn.Engine.Call(c, methodName); }

		/// <summary>Finds an active object by name, or by a path "a/b/c" from a root.</summary>
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/")) {
				string path = name.TrimStart('/');
				string first = path.Split('/')[0];
				string rest = path.Length > first.Length ? path.Substring(first.Length + 1) : null;
				foreach (GameObject root in StandIn.Engine.Roots()) {
					if (root.name != first) continue;
					GameObject g = rest == null ? root : root.transform.Find(rest)?.gameObject;
					if (g != null && g.activeInHierarchy) return g;
				}
				return null;
			}
			foreach (GameObject root in StandIn.Engine.Roots())
				foreach (GameObject g in root.SelfAndDescendants(false))
					if (g.name == name) return g;
			return null;
		}
	}
}
