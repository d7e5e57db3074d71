using UnityEngine;
using UnityEngine.UI;

public class PlatformCanvasScaler : MonoBehaviour
{
	private bool set_flag = false;
	
	// Update is called once per frame
	void Update ()
	{
		if ( set_flag ) return;
		set_flag = true;

		CanvasScaler component = GetComponent<CanvasScaler>();
	}
}
