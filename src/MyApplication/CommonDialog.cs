/*
 * Drives a shared modal dialog that lives on the scene object named CommonDialog. The static
 * helpers find that object, call Disp, poll IsFinished each frame, then Close it and wait 0.2
 * real-time seconds. Disp sets up two buttons, one button, or none. OnClick records which button
 * was pressed and ends the dialog. A dialog with no buttons ends on Submit or a left mouse click,
 * or closes itself once auto_hide_time passes. Callers read the answer through GetIsYes or
 * GetIsLeft after the coroutine ends; Close does not reset is_yes, so the answer is still there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

using MyApplication.Label;

namespace MyApplication
{
    public class CommonDialog : SubMenuBase
    {
        bool is_finished;
        bool is_yes;
        /// <summary>
        /// Local x of ButtonNo in the two-button layout; the single-choice layout moves it to 0, so
        /// it is restored here each time.
        /// </summary>
        static float noButtonOriginalPosX = 215.0f;
        /// <summary>
        /// Seconds before the dialog closes itself; values of 0.1 or less turn this off.
        /// </summary>
        float auto_hide_time;
        /// <summary>
        /// Unscaled seconds since Disp, added up in Update.
        /// </summary>
        float disp_time;

        /// <summary>
        /// The localized yes text goes to the left item and the no text to the right; read GetIsYes
        /// after the coroutine finishes.
        /// </summary>
        public static IEnumerator StartYesNoDialog(string message)
        {
            CommonDialog common_dialog = GameObject.Find("CommonDialog").GetComponent<CommonDialog>();
            common_dialog.Disp(message, SystemMessageDataManager.GetMessage(SystemMessage.COMMON_YES), SystemMessageDataManager.GetMessage(SystemMessage.COMMON_NO), true);
            while (!common_dialog.IsFinished)
            {
                yield return null;
            }
            common_dialog.Close();
            yield return new WaitForSecondsRealtime(0.2f);
        }

        /// <summary>
        /// An empty buttonMessage is replaced with the localized confirm text. With single_choice,
        /// Disp centres ButtonNo and sets only item 0's text, so the "Yes" argument is not used on
        /// that path.
        /// </summary>
        public static IEnumerator StartConfirmDialog(string message, string buttonMessage = "")
        {
            if(buttonMessage == "")
            {
                buttonMessage = SystemMessageDataManager.GetMessage(SystemMessage.COMMON_CONFIRM);
            }

            CommonDialog common_dialog = GameObject.Find("CommonDialog").GetComponent<CommonDialog>();
            common_dialog.Disp(message, "Yes", buttonMessage, true, 0.0f, true);
            while (!common_dialog.IsFinished)
            {
                yield return null;
            }
            common_dialog.Close();
            yield return new WaitForSecondsRealtime(0.2f);
        }

        /// <summary>
        /// is_yes becomes true when ButtonYes is clicked, and GetIsLeft returns that same flag.
        /// </summary>
        public static IEnumerator StartQuestionDialog(string message, string selection_l,string selection_r)
        {
            CommonDialog common_dialog = GameObject.Find("CommonDialog").GetComponent<CommonDialog>();
            common_dialog.Disp(message, selection_l, selection_r, true);
            while (!common_dialog.IsFinished)
            {
                yield return null;
            }
            common_dialog.Close();
            yield return new WaitForSecondsRealtime(0.2f);
        }

        public static bool GetIsYes()
        {
            return GameObject.Find("CommonDialog").GetComponent<CommonDialog>().IsYes;
        }
        public static bool GetIsLeft()
        {
            return GameObject.Find("CommonDialog").GetComponent<CommonDialog>().IsLeft;

		}
		/// <summary>
		/// Shows no buttons; the dialog ends on Submit or a mouse click, or by itself when
		/// auto_close_time is above 0.1, because Close also sets is_finished.
		/// </summary>
		public static IEnumerator StartMessageDialog(string message, float auto_close_time = 0.0f)
        {
            CommonDialog common_dialog = GameObject.Find("CommonDialog").GetComponent<CommonDialog>();
            common_dialog.Disp(message, "", "", false, auto_close_time);
            while (!common_dialog.IsFinished)
            {
                yield return null;
            }
            common_dialog.Close();
            yield return new WaitForSecondsRealtime(0.2f);
        }
        /// <summary>
        /// Shows the message without waiting; HideMessageDialog closes it.
        /// </summary>
        public static void DispMessageDialog(string message, float auto_close_time = 0.0f)
        {
            CommonDialog common_dialog = GameObject.Find("CommonDialog").GetComponent<CommonDialog>();
            common_dialog.Disp(message, "", "", false, auto_close_time);
        }
		public static void HideMessageDialog()
		{
			CommonDialog common_dialog = GameObject.Find("CommonDialog").GetComponent<CommonDialog>();
			common_dialog.Close();

		}

		public bool IsFinished
        {
            get { return is_finished; }
        }
        public bool IsYes
        {
            get { return is_yes; }
        }
        public bool IsLeft
        {
            get { return is_yes; }
        }



		public override void Start()
        {
            base.Start();

            GetComponent<TweenDispControl>().hide();
            this.GetComponent<CanvasGroup>().interactable = false;
            this.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        /// <summary>
        /// Enables input and raycasts on the CanvasGroup and resets the timer and finished flag
        /// before the layout is chosen. In the two-button layout, item 0 gets the right-hand text
        /// and item 1 the left-hand text.
        /// </summary>
        public void Disp(string message,string message_l,string message_r, bool needs_yesno, float auto_hide_time = 0.0f, bool single_choice = false)
        {
            this.GetComponent<CanvasGroup>().interactable = true;
            this.GetComponent<CanvasGroup>().blocksRaycasts = true;
            this.disp_time = 0;
            this.auto_hide_time = auto_hide_time;
            this.is_finished = false;

            TransformExtensions.FindChildObjectRecursive(this.gameObject, "text").GetComponent<TextMeshProUGUI>().text = message;
            GetComponent<TweenDispControl>().disp();
            GameObject button = TransformExtensions.FindChildObjectRecursive(GameObject.Find("CommonDialog").GetComponent<CommonDialog>().gameObject, "ButtonNo");
            if (single_choice)
            {
                button.GetComponent<RectTransform>().SetLocalPositionX(0.0f);
                disp(1);
                settext(0, message_r);
            }
            else if (needs_yesno)
            {
                button.GetComponent<RectTransform>().SetLocalPositionX(noButtonOriginalPosX);
                disp(2);
                settext(0, message_r);
                settext(1, message_l);
            }
            else
            {
                // With no buttons, the dialog is deactivated so that Update's inactive branch
                // accepts Submit or a click to finish it.
                disp(0);
                Deactivate(false);
            }
        }

        /// <summary>
        /// Setting is_finished lets waiting coroutines end even when the close comes from
        /// auto-hide. Clearing auto_hide_time stops Update from calling Close again on every later
        /// frame.
        /// </summary>
        public void Close()
        {
            this.GetComponent<CanvasGroup>().interactable = false;
            this.GetComponent<CanvasGroup>().blocksRaycasts = false;

            this.auto_hide_time = 0;
            this.disp_time = 0;
            this.is_finished = true;
            Deactivate(true);
            GetComponent<TweenDispControl>().hide();
        }

        public override void Update()
		{
            if (!IsActive())
            {
                if (MyInput.GetButtonDown(MyInput.Label.Submit) || UnityEngine.Input.GetMouseButtonDown(0))
                {
                    is_finished = true;
                }
                
            }
			EventSystem es = GameObject.Find("EventSystem").GetComponent<EventSystem>();
			if (IsActive())
			{
				// When nothing is selected, or the selected control is inactive, Right picks item
				// 0 and Left picks item 1, so keyboard or pad input can get focus back.
				if (!es.currentSelectedGameObject || !es.currentSelectedGameObject.GetComponent<Selectable>().IsActive())
				{
					if (MyInput.GetButtonDown(MyInput.Label.Right))
					{
						SelectItem(0,true);
					}
					else if (MyInput.GetButtonDown(MyInput.Label.Left))
					{
						SelectItem(1,true);
					}
				}
			}
			
			// Unscaled time keeps the countdown running while timeScale is 0; with auto_hide_time
			// 2.0, the dialog closes on the first frame after more than 2 seconds.
			disp_time +=  Time.unscaledDeltaTime;
            if(auto_hide_time > 0.1f && disp_time > auto_hide_time)
            {
                Close();
            }
        }

        public override void OnClick(SelectableInterface button)
        {
            //	押されたボタンによって分岐
            GameObject obj = button.GetObject();

            if (obj.name == "ButtonYes")
            {
                //	Yesボタン
                is_yes = true;
                is_finished = true;
            }
            else if (obj.name == "ButtonNo")
            {
                //	Noボタン
                is_yes = false;
                is_finished = true;
            }
        }
    }
}
