// Stand-in for UnityEngine.AudioClip: sample data kept in memory (silence until set); no sound.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float[] data;

		AudioClip() { }

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		/// <summary>Length in seconds.</summary>
		public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }
		public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}

		/// <summary>Makes the sample data ready: it is in memory at once.</summary>
		public bool LoadAudioData()
		{
			loadState = AudioDataLoadState.Loaded;
			return true;
		}

		float[] Data { get { return data ?? (data = new float[Math.Max(0, samples * channels)]); } }

		/// <summary>Copies interleaved samples from sample frame offsetSamples into the array.</summary>
		public bool GetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * channels;
			if (start < 0 || start > Data.Length) return false;
			Array.Copy(Data, start, data, 0, Math.Min(data.Length, Data.Length - start));
			return true;
		}

		/// <summary>Copies interleaved samples from the array into the clip from sample frame offsetSamples.</summary>
		public bool SetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * channels;
			if (start < 0 || start > Data.Length) return false;
			Array.Copy(data, 0, Data, start, Math.Min(data.Length, Data.Length - start));
			return true;
		}

		protected internal override Object CloneAsset()
		{
			AudioClip copy = (AudioClip)base.CloneAsset();
			if (data != null) copy.data = (float[])data.Clone();
			return copy;
		}
	}
}
