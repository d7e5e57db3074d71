/*
 * The row of button captions at a screen's foot. AddCaption makes a child object named after the
 * button type, holding a MyButton and a "Text" child with the caption, placed right of the
 * previous one (x adds extra space before it). Clicking a caption presses its button through
 * MyInput, so the screen reacts as to the key. Clear destroys the captions.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace MyApplication
{
    public class ButtonCaptionUI : MonoBehaviour
    {
        public enum ButtonType
        {
            CANCEL,
            DECIDE,
            TRIANGLE,
            SQUARE,
            L,
            R,
            JOYSTICK_L,
            ARROW_UD,
            LYRICS,
        }

        const float CAPTION_INTERVAL = 200.0f;

        List<GameObject> captions = new List<GameObject>();
        float next_x = 0.0f;

        public GameObject AddCaption(ButtonType type, string caption, float x = 0)
        {
            GameObject obj = new GameObject(type.ToString());
            obj.transform.SetParent(transform, false);
            obj.transform.SetLocalPositionX(next_x + x);
            next_x += x + CAPTION_INTERVAL;

            obj.AddComponent<MyButton>().SetOnClickCallback(() => { OnCaptionClick(type); });

            GameObject text = new GameObject("Text");
            text.transform.SetParent(obj.transform, false);
            text.AddComponent<TextMeshProUGUI>().text = caption;

            captions.Add(obj);
            return obj;
        }

        public void Clear()
        {
            foreach (var obj in captions)
            {
                obj.transform.SetParent(null, false);   // 破棄待ちの間もボタングループに拾われないよう外す
                Destroy(obj);
            }
            captions.Clear();
            next_x = 0.0f;
        }

        void OnCaptionClick(ButtonType type)
        {
            //	キャプションのクリックはそのボタンの入力として扱う
            switch (type)
            {
                case ButtonType.CANCEL:
                    MyInput.SetButtonDown(MyInput.Label.Cancel);
                    break;
                case ButtonType.DECIDE:
                    MyInput.SetButtonDown(MyInput.Label.Submit);
                    break;
                case ButtonType.TRIANGLE:
                case ButtonType.LYRICS:
                    MyInput.SetButtonDown(MyInput.Label.Triangle);
                    break;
                case ButtonType.SQUARE:
                    MyInput.SetButtonDown(MyInput.Label.Square);
                    break;
                case ButtonType.L:
                    MyInput.SetButtonDown(MyInput.Label.L1);
                    break;
                case ButtonType.R:
                    MyInput.SetButtonDown(MyInput.Label.R1);
                    break;
            }
        }
    }
}
