/*
 * Extension methods that take a Vector3 or Color by reference, build a new value with one component
 * replaced and assign it to the caller's value. The Add methods compute the sum first and pass it
 * to the matching Set method, so AddX(2) on a vector whose x is 3 calls SetX with 5.
 */
using UnityEngine;

public static class VectorExtensions
{
	public static void SetX(ref this Vector3 vector, float x)
	{
		vector = new Vector3(x, vector.y, vector.z);
	}

	public static void SetY(ref this Vector3 vector, float y)
	{
		vector = new Vector3(vector.x, y, vector.z);
	}

	public static void SetZ(ref this Vector3 vector, float z)
	{
		vector = new Vector3(vector.x, vector.y, z);
	}

	public static void AddX(ref this Vector3 vector, float x)
	{
		vector.SetX (x + vector.x);
	}

	public static void AddY(ref this Vector3 vector, float y)
	{
		vector.SetY (y + vector.y);
	}

	public static void AddZ(ref this Vector3 vector, float z)
	{
		vector.SetZ (z + vector.z);
	}
	
	public static void SetR(ref this Color color, float r)
	{
		color = new Color(r, color.g, color.b, color.a);
	}
	
	public static void SetG(ref this Color color, float g)
	{
		color = new Color(color.r, g, color.b, color.a);
	}
	
	public static void SetB(ref this Color color, float b)
	{
		color = new Color(color.r, color.g, b, color.a);
	}
	
	public static void SetA(ref this Color color, float a)
	{
		color = new Color(color.r, color.g, color.b, a);
	}
}
