/*
 * Base of the uTools tweens. A factor runs from 0 (the tween's from value) to 1 (its to value) over
 * duration seconds after delay seconds, in the direction last given to Play, and each new factor is
 * handed to OnUpdate. Time is the engine's unscaled time, so tweens keep moving while the game sets
 * timeScale to 0 (pause menu, backlog). Once stops at the end and disables the component, Loop
 * starts over from the other end, PingPong turns around. The component stays enabled while it
 * plays, so enabled tells whether it is still moving; an enabled tween that was never played runs
 * forward. A duration of 0 jumps straight to the end when Play is called.
 */
using UnityEngine;

namespace uTools
{
	public abstract class uTweener : MonoBehaviour {

		public float delay = 0f;
		public float duration = 1f;
		public LoopStyle loopStyle = LoopStyle.Once;

		protected float factor = 0f;
		float delayTime = 0f;
		int direction = 1;

		public void Play(PlayDirection dir) {
			if (dir == PlayDirection.Toggle) {
				direction = -direction;
			} else {
				direction = (int)dir;
			}
			delayTime = 0f;
			enabled = true;
			if (delay <= 0f && duration <= 0f) {
				Step(0f);
			}
		}

		void Update() {
			float dt = Time.unscaledDeltaTime;
			if (delayTime < delay) {
				delayTime += dt;
				if (delayTime < delay) {
					return;
				}
				dt = delayTime - delay;
			}
			Step(dt);
		}

		void Step(float dt) {
			if (duration <= 0f) {
				factor = direction > 0 ? 1f : 0f;
				OnUpdate(factor);
				enabled = false;
				return;
			}
			factor += direction * dt / duration;
			if (direction > 0 ? factor >= 1f : factor <= 0f) {
				if (loopStyle == LoopStyle.Loop) {
					// 1.2 going forward starts over at 0.2; -0.2 going back starts over at 0.8.
					factor -= direction;
				} else if (loopStyle == LoopStyle.PingPong) {
					// 1.2 turns around to 0.8, -0.2 to 0.2.
					factor = direction > 0 ? 2f - factor : -factor;
					direction = -direction;
				} else {
					factor = direction > 0 ? 1f : 0f;
					OnUpdate(factor);
					enabled = false;
					return;
				}
			}
			OnUpdate(factor);
		}

		protected abstract void OnUpdate(float factor);
	}
}
