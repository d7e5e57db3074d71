// Stand-in for UnityEngine.Animator: plays named states, each one second long; animates nothing.
// Its clock is real (unscaled) time, so states still end while the game is paused.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		readonly string stateName;

		internal AnimatorStateInfo(string stateName, float normalizedTime, float length)
		{
			this.stateName = stateName;
			this.normalizedTime = normalizedTime;
			this.length = length;
		}

		/// <summary>Time in the state in loops of its length (grows past 1 once the state has ended).</summary>
		public float normalizedTime { get; }
		/// <summary>Length of the state in seconds.</summary>
		public float length { get; }

		public bool IsName(string name) { return stateName == name; }
	}

	public class Animator : Behaviour
	{
		const float StateLength = 1f;
		string state = "";
		float stateTime;

		public void Play(string stateName, int layer = -1)
		{
			state = stateName;
			stateTime = 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(state, stateTime / StateLength, StateLength);
		}

		void Update() { stateTime += Time.unscaledDeltaTime; }
	}
}
