/*
 * Singleton holding two lists of DispInfo records, each with an x and y position, a colour and a
 * message, plus a GUIStyle. The lists and the style are created along with the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugDisp : SingletonMonoBehaviour<DebugDisp>
{
	class DispInfo
	{
		public int x;
		public int y;
		public Color color;
		public string message;
	}



	List<DispInfo> disp_info   = new List<DispInfo>();
	List<DispInfo> disp_info_gui = new List<DispInfo>();

	GUIStyle style = new GUIStyle();
	internal void OnGUI()
	{
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetDispPos( int x, int y )
	{
	}
	
	public void Disp(string str)
	{

	}

}
