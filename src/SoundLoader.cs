/*
 * Singleton that holds audio clips and reports whether their audio data has finished loading.
 */
using UnityEngine;

public class SoundLoader : SingletonMonoBehaviour<SoundLoader>
{
	public  AudioClip[] audioClips = new AudioClip[0];
	
	
	void Start () {
	}
	
	void Update(){
	}
	
	/// <summary>
	/// Meant to be polled each frame. Each call starts loading at most one unloaded clip and then
	/// returns false. It returns true once no clip is Unloaded or Loading. Null entries, failed
	/// loads and an empty array all count as finished.
	/// </summary>
	public bool isLoadEnd()
	{
		
		foreach (AudioClip ac in audioClips)
		{	
			if(ac != null)
			{
				if (ac.loadState == AudioDataLoadState.Unloaded)
				{
					ac.LoadAudioData();
					return false;
				}
				else if( ac.loadState == AudioDataLoadState.Loading)
				{
					return false;
				}
			
			}
		}
		return true;
	}
}
