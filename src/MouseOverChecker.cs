/*
 * Reports whether the pointer lies strictly inside the screen, in its top 15 percent, or in its
 * right 10 percent below that top band. Pixels on the edge count as outside.
 */
using UnityEngine;

public class MouseOverChecker
{
	public static bool IsMouseInScreen()
	{
		return Input.mousePosition.y < Screen.height
			&& Input.mousePosition.y > 0
			&& Input.mousePosition.x < Screen.width
			&& Input.mousePosition.x > 0;
	}

	public static bool IsMouseNearTop()
	{
		var result = Input.mousePosition.y / Screen.height > 0.85f;
		return result && MouseOverChecker.IsMouseInScreen();
	}
	public static bool IsMouseNearRight()
	{
		var result = Input.mousePosition.x / Screen.width > 0.9f;
		return result && MouseOverChecker.IsMouseInScreen() && MouseOverChecker.IsMouseNearTop() == false;
	}
}
