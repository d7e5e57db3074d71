/*
 * Start runs as a coroutine: it begins Unity's splash screen, draws it every frame until it
 * finishes, then loads SplashScene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Rendering;

public class TitleLogo : MonoBehaviour
{
	// Use this for initialization
	IEnumerator Start ()
	{
		UnityEngine.Rendering.SplashScreen.Begin();

		while( !UnityEngine.Rendering.SplashScreen.isFinished )
		{
			UnityEngine.Rendering.SplashScreen.Draw();
			yield return null;
		}
		
		MyApplication.TransitionManager.LoadScene( "SplashScene" );
	}
}
