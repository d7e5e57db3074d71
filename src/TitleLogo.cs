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
		SplashScreen.Begin();

		while( !SplashScreen.isFinished )
		{
			SplashScreen.Draw();
			yield return null;
		}
		
		MyApplication.TransitionManager.LoadScene( "SplashScene" );
	}
}
