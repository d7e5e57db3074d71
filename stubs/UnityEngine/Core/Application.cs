// Stand-in for UnityEngine.Application: the data folders of the stand-in engine, the system
// language, and OpenURL and Quit recorded in StandIn.Engine instead of acting.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string streamingAssetsPath { get { return StandIn.Engine.StreamingAssetsFolder; } }
		public static string dataPath { get { return Path.GetDirectoryName(StandIn.Engine.ResourcesFolder); } }
		public static string persistentDataPath {
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d"); }
		}
		public static SystemLanguage systemLanguage { get { return StandIn.Engine.SystemLanguage; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static void OpenURL(string url) { StandIn.Engine.OpenedUrls.Add(url); }
		public static void Quit() { StandIn.Engine.QuitRequested = true; }
	}
}
