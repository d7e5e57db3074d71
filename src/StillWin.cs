/*
 * Fades its uTweenAlpha forward on disp and in reverse on hide, and stores the visible flag; Start
 * plays reverse unless disp was called first.
 */
using UnityEngine;

public class StillWin : MonoBehaviour {
	private bool is_disp_ = false;

	// Use this for initialization
	public void Start () {
		if ( is_disp_ == false )
		{
			GetComponent<uTools.uTweenAlpha>().Play(uTools.PlayDirection.Reverse);
		}
	}

	public void disp()
	{
		is_disp_ = true;
		GetComponent<uTools.uTweenAlpha>().Play(uTools.PlayDirection.Forward);
	}

	public void hide()
	{
		is_disp_ = false;
		GetComponent<uTools.uTweenAlpha>().Play(uTools.PlayDirection.Reverse);
	}

	public bool is_disp()
	{
		return is_disp_;
	}
}
