/*
 * Shows a face portrait by cross-fading between two child images. Each Disp puts the new sprite on
 * whichever child was at the back and swaps it to the front, then shows it and hides the other, so
 * the old face fades out while the new one fades in. Update releases each sprite only after its
 * hide tween has ended. Start must run first to find both children and set fore_obj and back_obj.
 * The message window is told whether a face is shown.
 */
using UnityEngine;

namespace MyApplication
{
	/// <summary>
	/// 立ち絵描写コントロール
	/// </summary>
	public class FaceImageControl : MonoBehaviour {

		// Use this for initialization
		void Start () {
			// Both children must exist under these exact names, or Find returns null and Start
			// throws.
			faceImage00 = transform.Find("FaceImage00").gameObject;
			faceImage01 = transform.Find("FaceImage01").gameObject;

			// 非表示にしておく
			faceImage00.GetComponent<TweenDispControl>().hide();
			faceImage01.GetComponent<TweenDispControl>().hide();

			// Applies the hidden state at once instead of tweening, so no fade plays at start.
			faceImage00.GetComponent<TweenDispControl>().change_immediate();
			faceImage01.GetComponent<TweenDispControl>().change_immediate();

			fore_obj = faceImage00;
			back_obj = faceImage01;
		}

		// 毎フレーム更新
		void Update () {
			// Skips the checks while neither image holds a sprite.
			if ( fore_obj.GetComponent<UnityEngine.UI.Image>().overrideSprite == null && back_obj.GetComponent<UnityEngine.UI.Image>().overrideSprite == null) {
				return;
			}

			// Clears the sprite only once the object is hidden and its tween has stopped, so the
			// fade-out still draws the old face.
			if ( !back_obj.GetComponent<TweenDispControl>().is_disp() && !back_obj.GetComponent<TweenDispControl>().is_moving () ) {
                back_obj.GetComponent<UnityEngine.UI.Image>().overrideSprite = null;
				back_obj.GetComponent<UnityEngine.UI.Image>().enabled = false;
			}
			
			if ( !fore_obj.GetComponent<TweenDispControl>().is_disp() && !fore_obj.GetComponent<TweenDispControl>().is_moving () ) {
                fore_obj.GetComponent<UnityEngine.UI.Image>().overrideSprite = null;
				fore_obj.GetComponent<UnityEngine.UI.Image>().enabled = false;
			}
		}

		internal void Disp(string image_filename)
		{
			// The atlas name is the file name up to its first underscore, so "abc_01" looks up
			// atlas "abc" in fgimage_pack. The name must contain an underscore for Substring to
			// succeed.
			Sprite texture = ((UnityEngine.U2D.SpriteAtlas)MyAssetBundleManager.Instance.GetData( "fgimage_pack", image_filename.Substring( 0, image_filename.IndexOf("_") ) )).GetSprite( image_filename );
			if ( !texture ) {
				Debug.LogError("Image:" + image_filename + " is not found.");
				return;
			}
			// Swapping first makes the hidden child the new front, and the face that was showing
			// becomes the back and fades out.
			SwapObj();
			fore_obj.GetComponent<UnityEngine.UI.Image>().overrideSprite = texture;
			fore_obj.GetComponent<UnityEngine.UI.Image>().enabled = true;
			var rect = fore_obj.GetComponent<RectTransform>();
			// The size is half of the source image size from FgImageDataManager.
			rect.sizeDelta = new Vector2( 
				FgImageDataManager.Instance.GetFgImageData(image_filename).width * 0.5f,
				FgImageDataManager.Instance.GetFgImageData(image_filename).height * 0.5f
			);
			// Centres the image horizontally: with a target resolution of 1000 and a width of 400,
			// x = 500 - 200 = 300.
			rect.SetLocalPositionX( MyApplication.Event.NovelUtil.target_image_resolution_x / 2f - rect.sizeDelta.x / 2 );

			fore_obj.GetComponent<TweenDispControl>().disp();
			back_obj.GetComponent<TweenDispControl>().hide();

			MyApplication.Event.MessWinSetting.SetFaceDispMode( true );
		}

		internal void Hide()
		{
			// Only the front is hidden here, because Disp has already hidden the back.
			fore_obj.GetComponent<TweenDispControl>().hide();

			MyApplication.Event.MessWinSetting.SetFaceDispMode( false );
		}

		/// <summary>
		/// Toggles which child is at the front, so fore_obj and back_obj always point to different
		/// children.
		/// </summary>
		void SwapObj() {
			if (fore_obj == faceImage00) {
				fore_obj = faceImage01;
				back_obj = faceImage00;
			} else {
				fore_obj = faceImage00;
				back_obj = faceImage01;
			}
		}
		/// <summary>
		/// True while either child is still tweening, which lets callers wait out a cross-fade.
		/// </summary>
		internal bool IsMoving() {
			return back_obj.GetComponent<TweenDispControl>().is_moving () || fore_obj.GetComponent<TweenDispControl>().is_moving ();
		}
		internal bool IsDisp() {
			return fore_obj.GetComponent<TweenDispControl>().is_disp() || back_obj.GetComponent<TweenDispControl>().is_disp ();
			
		}
		#region Field
		private GameObject faceImage00;
		private GameObject faceImage01;
		private GameObject fore_obj;
		private GameObject back_obj;
		#endregion
	}
}
