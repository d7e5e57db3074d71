/*
 * Moves current a frame's share toward target: with interp_time 0.5 and a deltaTime of 0.1, it
 * returns 0.2×target + 0.8×current.
 */
using UnityEngine;


public class MathUtil {
	public static float interp (float interp_time, float target, float current) {
		// Clamping keeps the weight at or below 1, so the result never passes target.
		if (interp_time < Time.deltaTime) {
			interp_time = Time.deltaTime;
		}
		return target * (Time.deltaTime / interp_time) + current * (1.0f - Time.deltaTime / interp_time);
	}
}
