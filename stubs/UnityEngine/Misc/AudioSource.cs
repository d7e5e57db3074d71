// Stand-in for UnityEngine.AudioSource: keeps the clip and settings and a play position that
// runs with real time (sound ignores Time.timeScale); a clip ends after its length unless it loops. No sound.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing;
		bool paused;
		float time; // play position in seconds

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		public bool isPlaying { get { return playing && !paused; } }

		public void Play()
		{
			if (clip == null) return;
			time = 0f;
			playing = true;
			paused = false;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			time = 0f;
		}

		public void Pause() { if (playing) paused = true; }
		public void UnPause() { paused = false; }

		void Update()
		{
			if (!isPlaying) return;
			if (clip == null) { Stop(); return; }
			time += Time.unscaledDeltaTime;
			float length = clip.length;
			if (time < length) return;
			if (loop && length > 0f) time %= length;
			else Stop();
		}
	}
}
