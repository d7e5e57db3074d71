/*
 * On Awake, sets the en-US culture and makes sure that each listed manager exists exactly once and
 * persists across scenes.
 */
using UnityEngine;
using MyApplication;
using System.Globalization;

public class GlobalObjectCreator : MonoBehaviour {
	void Awake(){
		CultureInfo.CurrentCulture = new CultureInfo("en-us");

		string[] globals=new string[]{
			"SoundManager",
			"CharaYOffsetDataManager",
			"MessWinDataManager",
			"UserDataManager",
			"FadeManager",
			"TransitionManager",
			"QuakeControlManager",
			"ConsoleSaveManager"
		};

		foreach (string prefab_name in globals)
				if (!GameObject.Find(prefab_name)) {
					GameObject global_object = GameObject.Instantiate (Resources.Load ("Prefabs/" + prefab_name)) as GameObject;
					// Instantiate adds "(Clone)" to the name, so the rename lets later Find calls
					// match.
					global_object.name = prefab_name;
					DontDestroyOnLoad (global_object);
				} else {
					DontDestroyOnLoad (GameObject.Find (prefab_name));
				}
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
