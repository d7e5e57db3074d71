/*
 * Tweens the object's local position from from to to. Begin reuses the object's tween or adds one,
 * sets it up and plays it forward from the start, once.
 */
using UnityEngine;

namespace uTools
{
	[AddComponentMenu("uTools/Tween/Tween Position(uTools)")]
	public class uTweenPosition : uTweener {

		public Vector3 from;
		public Vector3 to;

		protected override void OnUpdate(float factor) {
			transform.localPosition = from + (to - from) * factor;
		}

		public static uTweenPosition Begin(GameObject go, Vector3 from, Vector3 to, float duration, float delay) {
			uTweenPosition comp = go.GetComponent<uTweenPosition>();
			if (comp == null) {
				comp = go.AddComponent<uTweenPosition>();
			}
			comp.from = from;
			comp.to = to;
			comp.duration = duration;
			comp.delay = delay;
			comp.loopStyle = LoopStyle.Once;
			comp.factor = 0f;
			comp.Play(PlayDirection.Forward);
			return comp;
		}
	}
}
