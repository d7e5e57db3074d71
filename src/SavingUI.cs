/*
 * Shows its TweenDispControl on Start, then each frame matches it to SaveRequestManager.IsSaving,
 * calling disp or hide only when the two differ.
 */
using UnityEngine;
using uTools;

public class SavingUI : MonoBehaviour {

	private TweenDispControl disp_ctrl;
	void Start () {
		disp_ctrl = GetComponent<TweenDispControl>();
		disp_ctrl.disp();
	}
	
	// Update is called once per frame
	void Update () {
		if ( disp_ctrl.is_disp() != SingletonMonoBehaviour<SaveRequestManager>.Instance.IsSaving )
		{
			if ( SingletonMonoBehaviour<SaveRequestManager>.Instance.IsSaving )
			{
				disp_ctrl.disp();
				return;
			}
			disp_ctrl.hide();	
		}
	}
}
