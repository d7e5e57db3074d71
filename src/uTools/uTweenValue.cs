/*
 * Tweens a plain float from from to to; nothing is written anywhere, callers read value.
 */
using UnityEngine;

namespace uTools
{
	[AddComponentMenu("uTools/Tween/Tween Value(uTools)")]
	public class uTweenValue : uTweener {

		public float from = 0f;
		public float to = 1f;

		public float value {
			get {
				return from + (to - from) * factor;
			}
		}

		protected override void OnUpdate(float factor) {
		}
	}
}
