/*
 * Moves one RectTransform by the shake offsets that QuakeControlManager sends, registering with
 * the manager on Start and removing itself on OnDestroy. Either it shifts localPosition by the
 * change since the last offset, or, with uv_offset_ set, it scrolls the uvRect of its RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuakeControl : MonoBehaviour
{
	private float vcurrent_ = 0;
	private float hcurrent_ = 0;
    public bool uv_offset_ = false;
	private RectTransform rect;

	/** @brief Initialize this instance. */
	void Start ()
	{
		if ( SingletonMonoBehaviour<QuakeControlManager>.Instance )
		{
			SingletonMonoBehaviour<QuakeControlManager>.Instance.Register(this);
		}
		rect = GetComponent<RectTransform>();
	}
	

	/** @brief このインスタンスが破棄される時に使用されます. */
	void OnDestroy ()
	{
		if ( SingletonMonoBehaviour<QuakeControlManager>.Instance )
		{
			SingletonMonoBehaviour<QuakeControlManager>.Instance.UnRegister(this);
		}
	}

	// Update is called once per frame
	void Update()
	{
		
	}

	/// <summary>
	/// Offsets arrive as absolute values, but the position moves only by the difference from the
	/// last ones, so the element returns to its starting position when both reach 0; e.g. a
	/// vertical value of 10 and then 4 moves x by -6.
	/// </summary>
	internal void SetOffset( float vcurrent, float hcurrent )
	{
		float updated_vcurrent = vcurrent - vcurrent_;
		float updated_hcurrent = hcurrent - hcurrent_;
		vcurrent_ = vcurrent;
		hcurrent_ = hcurrent;

		
		if ( uv_offset_ == false)
		{
            Vector3 lp = rect.localPosition;
			// The value named vertical moves x and the horizontal one moves y.
			lp.x += updated_vcurrent;
            lp.y += updated_hcurrent;
			rect.localPosition = lp;

		}
		else{
			var image = GetComponent<RawImage>();	
			var uv = image.uvRect;
			// UV uses the absolute offset as a fraction of the rect size: 20 on a rect 200 wide
			// gives uv.x = -0.1.
			uv.x = - vcurrent_ / rect.rect.width;
			uv.y = - hcurrent_ / rect.rect.height;
			image.uvRect = uv;
		}
	}
}
