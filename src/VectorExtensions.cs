/*
 * Extension methods that take a Vector3 or Color, build a new value with one component replaced
 * and assign it to the method's own parameter. The Add methods compute the sum first and pass it
 * to the matching Set method, so AddX(2) on a vector whose x is 3 calls SetX with 5.
 */
using UnityEngine;

public static class VectorExtensions
{
	public static void SetX(this Vector3 vector, float x)
	{
		vector = new Vector3(x, vector.y, vector.z);
	}

	public static void SetY(this Vector3 vector, float y)
	{
		vector = new Vector3(vector.x, y, vector.z);
	}

	public static void SetZ(this Vector3 vector, float z)
	{
		vector = new Vector3(vector.x, vector.y, z);
	}

	public static void AddX(this Vector3 vector, float x)
	{
		vector.SetX (x + vector.x);
	}

	public static void AddY(this Vector3 vector, float y)
	{
		vector.SetY (y + vector.y);
	}

	public static void AddZ(this Vector3 vector, float z)
	{
		vector.SetZ (z + vector.z);
	}
	
	public static void SetR(this Color color, float r)
	{
		color = new Color(r, color.g, color.b, color.a);
	}
	
	public static void SetG(this Color color, float g)
	{
		color = new Color(color.r, g, color.b, color.a);
	}
	
	public static void SetB(this Color color, float b)
	{
		color = new Color(color.r, color.g, b, color.a);
	}
	
	public static void SetA(this Color color, float a)
	{
		color = new Color(color.r, color.g, color.b, a);
	}
}
