/*
 * The novel scene's choice menu: a SubMenuBase whose items are the choices. disp fades the menu
 * in through its CanvasGroup, hide fades it out and hides the items when the alpha reaches zero.
 * The fades run on unscaled time, so they also move while the game is paused. centering lays the
 * shown items out from top to bottom, interval apart, centred on center_y.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyApplication
{
    public class SelectionMenu : SubMenuBase
    {
        const float FADE_TIME = 0.3f;

        public Sprite one_line_sprite;      //!< 一行の選択肢の背景
        public Sprite two_line_sprite;      //!< 二行の選択肢の背景
        float fade_target = 0.0f;           //!< フェードの目標アルファ

        public override void disp(int count)
        {
            base.disp(count);
            foreach (var button in button_list_)
            {
                SetItemSprite(button, one_line_sprite);
            }
            fade_target = 1.0f;
        }

        public override void hide()
        {
            Deactivate(true);
            ClearSelection();
            fade_target = 0.0f;
        }

        /// <summary>
        /// 表示中の選択肢を縦に並べる
        /// </summary>
        public void centering(float interval, float center_y)
        {
            int count = 0;
            foreach (var button in button_list_)
            {
                if (button.GetObject().activeSelf) count++;
            }
            for (int i = 0; i < count; i++)
            {
                button_list_[i].GetObject().transform.SetLocalPositionY(center_y + interval * ((count - 1) * 0.5f - i));
            }
        }

        public void SetTextureForTwoLine(int index)
        {
            SetItemSprite(button_list_[index], two_line_sprite);
        }

        public bool is_fade_moving()
        {
            return GetComponent<CanvasGroup>().alpha != fade_target;
        }

        public void skip_fade()
        {
            if (fade_target == 1.0f) FinishFade();
        }

        public void skip_fade_out()
        {
            if (fade_target == 0.0f) FinishFade();
        }

        public override void Update()
        {
            base.Update();

            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group.alpha != fade_target)
            {
                group.alpha = Mathf.MoveTowards(group.alpha, fade_target, Time.unscaledDeltaTime / FADE_TIME);
                if (group.alpha == fade_target) FinishFade();
            }
        }

        void FinishFade()
        {
            GetComponent<CanvasGroup>().alpha = fade_target;
            if (fade_target == 0.0f)
            {
                SetItemCount(0);
            }
        }

        void SetItemSprite(SelectableInterface button, Sprite sprite)
        {
            Image image = button.GetButtonObject().image;
            if (image != null) image.sprite = sprite;
        }
    }
}
