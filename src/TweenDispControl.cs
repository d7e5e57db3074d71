/*
 * Shows and hides a panel by playing a uTools tween forward or backward, and copies the tween's
 * alpha into the CanvasGroup every frame. disp and hide do nothing if the panel is already in the
 * requested state. The panel starts in its hidden state without animating, and the components are
 * fetched lazily on first use.
 */
using UnityEngine;
using UnityEngine.UI;
using uTools;

public class TweenDispControl : MonoBehaviour {
	private bool is_disp_ = false;

	private CanvasGroup myCanvasGroup;
	private uTools.uTweenAlpha myUTweenAlpha;
	private uTools.uTweener myUTweener;
	private bool initialized = false;

	// Use this for initialization
	public virtual void Start () {
		change_immediate();
	}

	private void InitCachedComponents(){
		if (initialized){
			return;
		}
		this.myCanvasGroup = this.GetComponent<CanvasGroup>();
		this.myUTweenAlpha = this.GetComponent<uTools.uTweenAlpha>();
		this.myUTweener  = this.GetComponent<uTools.uTweener>();
		initialized = true;
	}

	// Update is called once per frame
	public void Update () {
		this.InitCachedComponents();

		if (this.myCanvasGroup && this.myUTweenAlpha) {
			this.myCanvasGroup.alpha = this.myUTweenAlpha.alpha;
		}
	}

	public virtual void change_immediate(){
		this.InitCachedComponents();

		if (is_disp_ == true) {
			// Setting the duration to zero makes the tween jump straight to its end state; the
			// original duration is then restored so later disp and hide calls still animate.
			float duration = this.myUTweener.duration;
			this.myUTweener.duration = 0;
			this.myUTweener.Play( uTools.PlayDirection.Forward );
			this.myUTweener.duration = duration;
		} else {
			float duration = this.myUTweener.duration;
			this.myUTweener.duration = 0;
			this.myUTweener.Play( uTools.PlayDirection.Reverse );
			this.myUTweener.duration = duration;
		}
	}

 	public virtual bool is_moving(){
	    // The tweener stays enabled while it is playing, so this reports whether a show or hide is
	    // still in progress.
	    return this.myUTweener.enabled;
	}

	public virtual void disp() {
		this.InitCachedComponents();
		if (is_disp_ == true) return;
		is_disp_ = true;

		this.myUTweener.Play( uTools.PlayDirection.Forward );
	}

	public virtual void hide() {
		this.InitCachedComponents();
		if (is_disp_ == false) return;
		is_disp_ = false;

		this.myUTweener.Play( uTools.PlayDirection.Reverse );
	}

	public bool is_disp() {
		return is_disp_;
	}
}
