/*
 * Moves a UI element with the pointer. Each drag event starts a 0.02-second position tween from
 * the target's current local position, offset by the pointer's movement that frame. If no target
 * is assigned, the element's own RectTransform is used and stored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace uTools
{
	[AddComponentMenu("uTools/Internal/Drag Object(uTools)")]
	public class uDragObject : MonoBehaviour, IDragHandler {

		public RectTransform target;

		private RectTransform cacheTarget {
			get {
				if (target == null) {
					target = GetComponent<RectTransform>();
				}
				return target;
			}
		}

		void Start () {
		}

		void Update() {
		}

		public void OnDrag(PointerEventData eventData){
			Vector3 from 	= cacheTarget.localPosition;
			Vector3 to 		= from + new Vector3(eventData.delta.x, eventData.delta.y, 0);
			uTweenPosition.Begin (cacheTarget.gameObject, from, to, 0.02f, 0);
		}
	}
}
