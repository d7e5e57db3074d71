/*
 * Runs transitions between two UI canvases, a shown fore page and a hidden back page, using two
 * RawImages found by name, RawImage00 and RawImage01. Request methods set the duration and
 * material values and queue the Trans or TransScroll state; the state machine then fades or slides
 * the images each frame until the timer reaches the duration. SwapPages then exchanges the roles,
 * hides the new back page and copies the fore page's children onto it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class NovelPageManager : MonoBehaviour {
	private enum State {
		Idle = 0,
		Trans,
		TransScroll
	}

	enum Direction {
		Right = 0,
		Left,
		Upper,
		Down
	}
	
	GameObject page00obj;
	GameObject page01obj;

	GameObject forePage;
	GameObject backPage;

	GameObject page00renderImage;
	GameObject page01renderImage;

	/// <summary>
	/// Rule texture used for cross-fades and scrolls, paired with a _Vague of 10000.
	/// </summary>
	public Texture gray_texture;

	float trans_timer;
	/// <summary>
	/// Seconds the running transition lasts; MoveTowards clamps trans_timer so it never passes
	/// this.
	/// </summary>
	float trans_duration = 1.0f;

	bool is_cross;

	StateMachine<State> state_machine;

	Direction scroll_dir;
	
	// Use this for initialization
	void Start () {
		state_machine = new StateMachine<State>(this);

		page00obj = GameObject.Find("Page00Canvas");
		page01obj = GameObject.Find("Page01Canvas");

		forePage = page00obj;
		backPage = page01obj;

		state_machine.Add(State.Idle, null);
		state_machine.Add(State.Trans, OnEnter_Trans, Update_Trans);
		state_machine.Add(State.TransScroll, OnEnter_TransScroll, Update_TransScroll);

		SetRenderImageForeOnly();
	}
	
	// Update is called once per frame
	void Update () {
		state_machine.Update();
	}

	/// <summary>
	/// The back page's image is made opaque and moved to sibling index 0, which draws it first and
	/// so beneath the fore image that then fades out over it.
	/// </summary>
	IEnumerator OnEnter_Trans() {
		trans_timer = 0;
		
		GameObject fore = (page00obj == forePage) ? page01renderImage : page00renderImage;

		fore.GetComponent<RawImage>().enabled = true;
		fore.GetComponent<RawImage>().color = new Color(1,1,1,1);

		fore.transform.SetSiblingIndex(0);
		backPage.SetActive(true);

		state_machine.Update(); // Don't wait until next frame, Update() as much as possible here.

		yield break;
	}

	void Update_Trans() {
		GameObject fore = (page00obj == forePage) ? page00renderImage : page01renderImage;
		GameObject back = (page00obj == forePage) ? page01renderImage : page00renderImage;

		// With duration 0.1 and timeScale 10 at 60 frames per second, scaled delta is about 0.167
		// and would end the fade in one frame; real time gives it about six.
		if( trans_duration < 0.15f && Time.timeScale > 5 ) {
			trans_timer = Mathf.MoveTowards(trans_timer, trans_duration, Time.unscaledDeltaTime);
		} else {
			trans_timer = Mathf.MoveTowards(trans_timer, trans_duration, Time.deltaTime);
		}
		if( trans_timer >= trans_duration ) {
			SwapPages();
			state_machine.SetNextState(State.Idle);
			state_machine.Update();
			return;
		}
		// Alpha falls from 1 to 0: duration 0.5 and timer 0.125 give 1 - 0.25 = 0.75.
		float rate = 1- trans_timer / trans_duration;
		fore.GetComponent<RawImage>().color = new Color(1,1,1,rate);
	}

	public void SwapPages() {
		bool isFore00 = (page00obj == forePage);

		forePage	= ( isFore00 ) ? page01obj : page00obj;
		backPage	= ( isFore00 ) ? page00obj : page01obj;

		page00renderImage = GameObject.Find("RawImage00");
		page01renderImage = GameObject.Find("RawImage01");

		SetRenderImageForeOnly();
	}

	/// <summary>
	/// Here fore is the incoming back page's image and back is the current fore image.
	/// </summary>
	IEnumerator OnEnter_TransScroll() {
		trans_timer = 0;
		
		GameObject fore = (page00obj == forePage) ? page01renderImage : page00renderImage;
		GameObject back = (page00obj == forePage) ? page00renderImage : page01renderImage;

		fore.GetComponent<RawImage>().enabled = true;
		fore.GetComponent<RawImage>().color = new Color(1,1,1,1);

		fore.transform.SetSiblingIndex(0);

		// For downward scrolls the current image ends up first and the incoming one is parked at y
		// 10000 until Update_TransScroll places it.
		if( scroll_dir == Direction.Down ) {
			back.transform.SetSiblingIndex(0);
			Vector2 buf = fore.GetComponent<RectTransform>().anchoredPosition;
			buf.y = 10000;
			fore.GetComponent<RectTransform>().anchoredPosition = buf;
		} else {
			fore.transform.SetSiblingIndex(0);
		}

		backPage.SetActive(true);
		state_machine.Update(); // Don't wait until next frame, Update() as much as possible here.

		yield break;
	}

	/// <summary>
	/// fBackHeight follows a 1920 by 1080 ratio from the width. Example, Right with width 1920 at
	/// rate 0.25: the fore image moves to x 480 and the incoming one to -1920 + 480 + 1 = -1439,
	/// leaving a one-pixel overlap between them.
	/// </summary>
	void Update_TransScroll() {
		GameObject fore = (page00obj == forePage) ? page00renderImage : page01renderImage;
		GameObject back = (page00obj == forePage) ? page01renderImage : page00renderImage;

		trans_timer = Mathf.MoveTowards(trans_timer, trans_duration, Time.deltaTime);

		// Both images return to x 0, y minus half the height before the swap.
		if( trans_timer >= trans_duration ) {
		
			float fHeight = fore.GetComponent<RectTransform>().rect.height;
	
			Vector2 foreinipos = fore.GetComponent<RectTransform>().anchoredPosition;
			foreinipos.x = 0;
			foreinipos.y = -fHeight/2;
			fore.GetComponent<RectTransform>().anchoredPosition = foreinipos;
	
			Vector2 backinipos = back.GetComponent<RectTransform>().anchoredPosition;
			backinipos.x = 0;
			backinipos.y = -fHeight/2;
			back.GetComponent<RectTransform>().anchoredPosition = backinipos;
	
			SwapPages();
			state_machine.SetNextState( State.Idle );
			state_machine.Update();

		} else {
			float fHeight = fore.GetComponent<RectTransform>().rect.height;
			float fWidth = fore.GetComponent<RectTransform>().rect.width;
			float fBackHeight = fWidth * 1080/1920; 
			float fBackWidth = fWidth; 
	
			float rate = trans_timer / trans_duration;
			Vector2 foreTransform = fore.GetComponent<RectTransform>().anchoredPosition;
			Vector2 backTransform = back.GetComponent<RectTransform>().anchoredPosition;
			switch( scroll_dir ) {
				case Direction.Upper:
					foreTransform.y = (-fBackHeight)*rate - fHeight/2;
					backTransform.y = fBackHeight - fBackHeight * rate - fHeight/2 - 1;
					break;
				case Direction.Down:
					foreTransform.y = (fBackHeight)*rate - fHeight/2;
					backTransform.y = -fBackHeight + fBackHeight * rate - fHeight/2 + 1;
					break;
				case Direction.Right:
					foreTransform.x = (fBackWidth)*rate;
					backTransform.x = -fBackWidth + fBackWidth * rate + 1;
					break;
				case Direction.Left:
					foreTransform.x = -(fBackWidth)*rate;
					backTransform.x = fBackWidth - fBackWidth * rate - 1;
					break;
			}
			fore.GetComponent<RectTransform>().anchoredPosition	= foreTransform;
			back.GetComponent<RectTransform>().anchoredPosition	= backTransform;
		}
	}

	/// <summary>
	/// Start and SwapPages both end here, so afterwards the back page is a hidden copy of the fore
	/// page.
	/// </summary>
	void SetRenderImageForeOnly() {
		page00renderImage = GameObject.Find("RawImage00");
		page01renderImage = GameObject.Find("RawImage01");

		GameObject fore = (page00obj == forePage) ? page00renderImage : page01renderImage;
		GameObject back = (page00obj == forePage) ? page01renderImage : page00renderImage;

		fore.GetComponent<RawImage>().color = new Color(1,1,1,1);
		back.GetComponent<RawImage>().enabled = false;

		Backlay();

		backPage.SetActive(false);
	}

	public bool Is00ForePage() {
		return page00obj == forePage;
	}

	public GameObject GetForePage() {
		return forePage;
	}

	public GameObject GetBackPage() {
		return backPage;
	}

	//Back側にForeの要素を乗せる
	public void Backlay() {
		// Removing from the last index down with DestroyImmediate empties the back page at once,
		// so the copy loop starts from no children.
		for( int ii = backPage.transform.childCount - 1; ii >= 0; ii-- ) {
			GameObject.DestroyImmediate(backPage.transform.GetChild(ii).gameObject);
		}
		for( int ii = 0; ii < forePage.transform.childCount; ii++ ) {
			// Each clone keeps the original's name and gets its position, anchored position and
			// scale copied explicitly.
			GameObject newobj = GameObject.Instantiate(forePage.transform.GetChild(ii).gameObject, backPage.transform);
			Transform fore_child = forePage.transform.GetChild(ii);

			newobj.name = forePage.transform.GetChild(ii).gameObject.name;
			newobj.layer = 5;

			newobj.transform.localPosition = fore_child.transform.localPosition;
			newobj.GetComponent<RectTransform>().anchoredPosition = fore_child.GetComponent<RectTransform>().anchoredPosition;
			newobj.transform.localScale = fore_child.transform.localScale;
		}
	}

	public void RequestUniversalTransition(Texture tex, float time, float vague) {
		GameObject fore = (page00obj == forePage) ? page00renderImage : page01renderImage;

		fore.GetComponent<RawImage>().material.SetTexture("_TransTex", tex);
		fore.GetComponent<RawImage>().material.SetFloat("_Vague", vague);

		trans_duration = time;

		state_machine.SetNextState(State.Trans);
	}

	/// <summary>
	/// Same as the universal transition with gray_texture and a _Vague of 10000.
	/// </summary>
	public void RequestCrossFadeTransition(float time) {
		trans_duration = time;

		GameObject fore = (page00obj == forePage) ? page00renderImage : page01renderImage;

		fore.GetComponent<RawImage>().material.SetTexture("_TransTex", gray_texture);
		fore.GetComponent<RawImage>().material.SetFloat("_Vague", 10000);

		state_machine.SetNextState(State.Trans);
	}

	/// <summary>
	/// from names the side the new page enters from, so "right" slides Left; any other value keeps
	/// the previous scroll_dir.
	/// </summary>
	public void RequestScrollTransition(float time, string from) {
		trans_duration = time;
		GameObject fore = (page00obj == forePage) ? page00renderImage : page01renderImage;

		fore.GetComponent<RawImage>().material.SetTexture("_TransTex", gray_texture);
		fore.GetComponent<RawImage>().material.SetFloat("_Vague", 10000);

		state_machine.SetNextState(State.TransScroll);

		switch( from ) {
			case "right":
				scroll_dir = Direction.Left;
				break;
			case "left":
				scroll_dir =  Direction.Right;
				break;
			case "top":
				scroll_dir =  Direction.Upper;
				break;
			case "bottom":
				scroll_dir =  Direction.Down;
				break;
		}
	}

	public bool IsTransitionState() {
		return state_machine.GetCurrentState() == State.Trans || state_machine.GetCurrentState() == State.TransScroll;
	}

	/// <summary>
	/// Raises the timer to the duration, so the next update completes the transition.
	/// </summary>
	public void SkipTrans() {
		trans_timer = Mathf.MoveTowards(trans_timer, trans_duration, 100);
	}
}
