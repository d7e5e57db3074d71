// Stand-in for UnityEngine.Transform and RectTransform: parent and children, sibling order,
// local position, scale and rotation, and the rect values of UI layout (kept, not laid out).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentRef;

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		/// <summary>World position: the local positions summed up the tree (no scale or rotation applied).</summary>
		public Vector3 position {
			get { return parentRef == null ? localPosition : parentRef.position + localPosition; }
			set { localPosition = parentRef == null ? value : value - parentRef.position; }
		}
		/// <summary>World rotation: taken as the local one (no rotation is composed up the tree).</summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Transform parent { get { return parentRef; } set { SetParent(value); } }
		public Transform root { get { Transform t = this; while (t.parentRef != null) t = t.parentRef; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public int GetSiblingIndex() { return parentRef == null ? StandIn.Engine.RootIndex(gameObject) : parentRef.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (parentRef == null) return;
			parentRef.children.Remove(this);
			parentRef.children.Insert(Math.Max(0, Math.Min(index, parentRef.children.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		/// <summary>Puts a copy being made under its parent, with no life-cycle calls.</summary>
		internal void Link(Transform p)
		{
			parentRef = p;
			p.children.Add(this);
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentRef) return;
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 world = position;
			if (parentRef != null) parentRef.children.Remove(this);
			else StandIn.Engine.RemoveRoot(gameObject);
			parentRef = p;
			if (p != null) {
				p.children.Add(this);
				// An object put under a prefab becomes part of it; one put under a scene object leaves the assets.
				if (gameObject.isAsset != p.gameObject.isAsset) StandIn.Engine.SetAsset(gameObject, p.gameObject.isAsset);
			} else {
				if (gameObject.isAsset) StandIn.Engine.SetAsset(gameObject, false);
				StandIn.Engine.AddRoot(gameObject);
			}
			if (worldPositionStays) position = world;
			bool nowActive = gameObject.activeInHierarchy;
			if (wasActive != nowActive) StandIn.Engine.HierarchyActiveChanged(gameObject, nowActive);
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.parentRef) if (t == p) return true;
			return false;
		}

		/// <summary>Finds a child by name, or a descendant by a path "a/b"; inactive ones too.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/')) {
				if (part.Length == 0) continue;
				t = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		public void Translate(Vector3 v) { localPosition += v; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler) { localEulerAngles = localEulerAngles + euler; }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 anchoredPosition {
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
		// The rect's corners relative to the anchors.
		public Vector2 offsetMin {
			get { return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y); }
			set { Vector2 max = offsetMax; SetCorners(value, max); }
		}
		public Vector2 offsetMax {
			get { return new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y)); }
			set { Vector2 min = offsetMin; SetCorners(min, value); }
		}
		void SetCorners(Vector2 min, Vector2 max)
		{
			sizeDelta = new Vector2(max.x - min.x, max.y - min.y);
			anchoredPosition = new Vector2(min.x + sizeDelta.x * pivot.x, min.y + sizeDelta.y * pivot.y);
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
		}
		public enum Axis { Horizontal, Vertical }
	}
}
