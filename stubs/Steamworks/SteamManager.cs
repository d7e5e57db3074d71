// Stand-in for the Steamworks.NET SteamManager component: "initialized" once an instance has woken; reaches no service.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static SteamManager s_instance;

	/// <summary>True while a woken SteamManager exists (false again once it is destroyed).</summary>
	public static bool Initialized
	{
		get { return s_instance != null; }
	}

	void Awake()
	{
		s_instance = this;
	}
}
