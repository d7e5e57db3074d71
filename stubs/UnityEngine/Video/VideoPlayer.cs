// Stand-in for UnityEngine.Video (VideoPlayer, VideoClip and their enums): keeps the settings; a
// video is one blank frame: prepared the frame after its source is set (after Stop, only once set
// or played again), it ends the frame after Play (raising loopPointReached) and stops unless it
// loops. Nothing is shown or heard.
using System;

namespace UnityEngine.Video
{
	public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

	public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

	public class VideoClip : Object
	{
		internal VideoClip() { }
	}

	public class VideoPlayer : Behaviour
	{
		const ulong BlankFrameCount = 1;

		string source;
		VideoClip sourceClip;
		bool prepared, playing, paused, stopped;
		int playFrame;

		public delegate void EventHandler(VideoPlayer source);
		/// <summary>Raised when the video reaches its end (looping or not).</summary>
		public event EventHandler loopPointReached;

		public string url { get { return source; } set { if (source != value) { source = value; Unload(); } stopped = false; } }
		public VideoClip clip { get { return sourceClip; } set { if (sourceClip != value) { sourceClip = value; Unload(); } stopped = false; } }
		public RenderTexture targetTexture { get; set; }
		public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
		public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitVertically;
		public ushort controlledAudioTrackCount { get; set; }
		public bool isLooping { get; set; }

		public bool isPrepared { get { return prepared; } }
		public bool isPlaying { get { return playing && !paused; } }
		/// <summary>Index of the frame shown, -1 before any.</summary>
		public long frame { get; private set; } = -1;
		/// <summary>Frames in the prepared video, 0 when none is prepared.</summary>
		public ulong frameCount { get { return prepared ? BlankFrameCount : 0; } }

		bool HasSource { get { return !string.IsNullOrEmpty(source) || sourceClip != null; } }

		public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
		public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

		public void Play()
		{
			if (!HasSource) return;
			if (paused) { paused = false; return; }
			stopped = false;
			prepared = true;
			playing = true;
			frame = 0;
			playFrame = Time.frameCount;
		}

		public void Pause() { if (playing) paused = true; }

		/// <summary>Stops and lets go of the video: back to unprepared, no frame shown.</summary>
		public void Stop() { Unload(); stopped = true; }

		void Unload()
		{
			prepared = false;
			playing = false;
			paused = false;
			frame = -1;
		}

		void Update()
		{
			if (!prepared) {
				if (HasSource && !stopped) prepared = true;
				return;
			}
			if (!isPlaying || Time.frameCount <= playFrame) return;
			frame = (long)BlankFrameCount - 1;
			loopPointReached?.Invoke(this);
			if (isLooping) {
				frame = 0;
				playFrame = Time.frameCount;
			} else {
				playing = false;
			}
		}
	}
}
