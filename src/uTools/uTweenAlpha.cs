/*
 * Tweens an alpha from from to to. Each step writes it to the alpha of the object's Graphic colour
 * and of its CanvasGroup, whichever are there; alpha can also be read and copied elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;

namespace uTools
{
	[AddComponentMenu("uTools/Tween/Tween Alpha(uTools)")]
	public class uTweenAlpha : uTweener {

		public float from = 0f;
		public float to = 1f;

		public float alpha {
			get {
				return from + (to - from) * factor;
			}
		}

		protected override void OnUpdate(float factor) {
			Graphic graphic = GetComponent<Graphic>();
			if (graphic != null) {
				Color col = graphic.color;
				col.a = alpha;
				graphic.color = col;
			}
			CanvasGroup group = GetComponent<CanvasGroup>();
			if (group != null) {
				group.alpha = alpha;
			}
		}
	}
}
