// The start: does the engine's part of starting the game (see README.md).
using System;
using StandIn;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Player.Boot.Register();
		Player.Boot.CreateManagers();
		Engine.Frames(3);
		foreach (string n in new[] { "Managers", "SoundManager", "CharaYOffsetDataManager", "MessWinDataManager", "UserDataManager", "FadeManager", "TransitionManager", "QuakeControlManager", "ConsoleSaveManager" })
			Console.WriteLine(n + ": " + (GameObject.Find(n) != null));
		Console.WriteLine(MyApplication.SystemMessageDataManager.GetMessage(MyApplication.Label.SystemMessage.SAVELOAD_LOADING));
		foreach (var l in Engine.Log) if (!l.StartsWith("Log")) Console.WriteLine(l);
		return 0;
	}
}
