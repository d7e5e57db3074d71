/*
 * Runs a coroutine on a new GameObject that survives scene loads and destroys itself when the
 * coroutine finishes.
 */
using UnityEngine;
using System.Collections;

public class GlobalCoroutine : MonoBehaviour {
	public static void Go(IEnumerator coroutine) {
		GameObject go = new GameObject ();
		go.name = "GlobalCoroutine";
		DontDestroyOnLoad (go);
		GlobalCoroutine script = go.AddComponent<GlobalCoroutine> ();
		if (script != null) {
			script.StartCoroutine (script.Do (coroutine));
		}
	}

	IEnumerator Do(IEnumerator coroutine) {
		// Yielding the enumerator runs it as a nested coroutine and waits for it to end.
		yield return coroutine;
		Destroy (this.gameObject);
	}
}
