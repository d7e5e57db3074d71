/*
 * Extension methods for finding objects and components below a GameObject and for changing one
 * part of a Transform's local position or rotation. FindChildObjectRecursive searches the children
 * depth first (inactive ones too) and returns null when no child has the name.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
	/// <summary>
	/// 子孫から指定名のオブジェクトを探す（深さ優先）
	/// </summary>
	public static GameObject FindChildObjectRecursive(this GameObject self, string name)
	{
		Transform transform = self.transform;
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject child = transform.GetChild(i).gameObject;
			if (child.name == name)
				return child;

			GameObject found = child.FindChildObjectRecursive(name);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// 自身と子孫（非アクティブ含む）から指定型のコンポーネントを全て集める
	/// </summary>
	public static IEnumerable<T> FindComponentsRecursive<T>(this GameObject self)
	{
		return self.GetComponentsInChildren<T>(true);
	}

	public static void SetLocalPositionX(this Transform transform, float x)
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(x, pos.y, pos.z);
	}

	public static void SetLocalPositionY(this Transform transform, float y)
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(pos.x, y, pos.z);
	}

	public static void SetLocalPositionXY(this Transform transform, float x, float y)
	{
		transform.localPosition = new Vector3(x, y, transform.localPosition.z);
	}

	public static void AddLocalPositionX(this Transform transform, float x)
	{
		transform.SetLocalPositionX(transform.localPosition.x + x);
	}

	public static void AddLocalEulerAngleZ(this Transform transform, float z)
	{
		Vector3 angles = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3(angles.x, angles.y, angles.z + z);
	}
}
