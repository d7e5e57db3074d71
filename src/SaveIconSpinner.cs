/*
 * Spins its transform about z at half a turn per second, about -3 degrees per frame at 60 fps; it
 * uses unscaled time, so it keeps turning when the time scale is zero.
 */
using UnityEngine;

public class SaveIconSpinner : MonoBehaviour
{
	private const float SPINNER_SPEED = -180f;

	private void Update()
	{
		transform.Rotate(0f, 0f, SPINNER_SPEED * Time.unscaledDeltaTime);
	}
}
