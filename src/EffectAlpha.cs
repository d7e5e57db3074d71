/*
 * Fades out every particle system under this object once a fade is requested, then destroys the
 * object. Each frame alpha drops by deltaTime / 0.8, so a fade from 1 takes about 0.8 seconds.
 */
using UnityEngine;


public class EffectAlpha : MonoBehaviour {
	private float alpha = 1.0f;
	private const float fade_time = 0.8f;
	private bool fade_out = false;

	// Use this for initialization
	void Start () {
		alpha = 1f;
	}

	// Update is called once per frame
	void Update () {
		if (fade_out) {
			if( alpha < 0 ){
				Destroy( gameObject );
			}
			else{
				ParticleSystem[] eff_list = transform.GetComponentsInChildren<ParticleSystem>();

				foreach( ParticleSystem eff in eff_list ) {
					ParticleSystem.ColorOverLifetimeModule module =  eff.GetComponent<ParticleSystem>().colorOverLifetime;
					module.enabled = true;
					Gradient gradient = new Gradient();
					gradient.SetKeys( new GradientColorKey[]{}, new GradientAlphaKey[]{new GradientAlphaKey(alpha,0f)} );
					module.color = gradient;
				}
			}
			alpha -= Time.deltaTime / fade_time;
		}
	}

    internal void RequestFadeOut( bool immediate = false )
    {
		fade_out = true;
		if( immediate ){
			// Alpha 0 is drawn for one frame and then turns negative, so the object is destroyed
			// on the next frame.
			alpha = 0;
		}
	}
}
