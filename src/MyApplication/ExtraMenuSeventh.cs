/*
 * Runs a two-button menu screen and, in a second class, swaps TextMeshPro fonts when the game
 * language changes. On start the menu sets captions, places the two buttons at x = ±360 and flags
 * ConcertHall, then a coroutine waits a frame, optionally waits for a looping movie, selects the
 * first item and requests a fade. Each frame it restores a lost cursor from left/right input, and
 * Cancel fades to black and loads the title scene. A click on ArtGallery requests the "ss19" novel
 * scene, and a click on ConcertHall fades and loads "ConcertHallScene". FontReplacer looks up one
 * table entry by the current font, then loads that entry's font and material for whichever
 * language index is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace MyApplication
{
    public class ExtraMenuSeventh : ButtonGroup
    {
        public override void Start()
        {
            base.Start();


            SoundManager.Instance.PlayBGM(Label.BGM.SMILING_CYNIC_IF_IT_WAS_NOW, SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f);
            TransformExtensions.FindChildObjectRecursive(this.gameObject, "ButtonCaption").
                GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.CANCEL, SystemMessageDataManager.GetMessage(Label.SystemMessage.CAPTION_BACK));

            SingletonMonoBehaviour<LanguageDataManager>.Instance.SwapLangTexture(transform.Find("RootCanvas/TitleImage"));


            Init(true);
            Activate(true);

            // Text and Text2 under each button get the same message; every lookup uses
            // GameObject.Find, which only returns active objects.
            SystemMessageDataManager.SetMessage(GameObject.Find("ConcertHall").transform.Find("Text").gameObject, Label.SystemMessage.TITLE_CONCERTHALL);
            SystemMessageDataManager.SetMessage(GameObject.Find("ConcertHall").transform.Find("Text2").gameObject, Label.SystemMessage.TITLE_CONCERTHALL);
            SystemMessageDataManager.SetMessage(GameObject.Find("ArtGallery").transform.Find("Text").gameObject, Label.SystemMessage.TITLE_OMAKE_SEVENTH);
            SystemMessageDataManager.SetMessage(GameObject.Find("ArtGallery").transform.Find("Text2").gameObject, Label.SystemMessage.TITLE_OMAKE_SEVENTH);

            // The flag is set here, and SelectFirstItem only runs one frame later in
            // InitCoroutine.
            GameObject.Find("ConcertHall").GetComponent<MyButton>().SetFirstSelectFlag();

            // localPosition is a Vector3 struct, so the copy must be edited and assigned back;
            // ArtGallery ends at x = 360 and ConcertHall at x = -360.
            var position = GameObject.Find("ArtGallery").GetComponent<RectTransform>().localPosition;
            position.x = 360;
            GameObject.Find("ArtGallery").GetComponent<RectTransform>().localPosition = position;
            position = GameObject.Find("ConcertHall").GetComponent<RectTransform>().localPosition;
            position.x = -360;
            GameObject.Find("ConcertHall").GetComponent<RectTransform>().localPosition = position;

            StartCoroutine(InitCoroutine());
        }

        IEnumerator InitCoroutine()
        {
            // One frame passes before the player lookup, the selection and the fade.
            yield return null;

            var video_player = TransformExtensions.FindChildObjectRecursive(this.gameObject, "VideoPlayerSub").GetComponent<VideoPlayerControl>();
            // In low-resolution mode the movie is skipped and the fade follows immediately;
            // otherwise the loop below waits until IsDisp reports true, and if it never does, the
            // fade is never requested.
            if (SingletonMonoBehaviour<UserData>.Instance.GetIsLowResolutionMode() == false)
            {
                video_player.PlayMovie("MOV_config_effect.mp4", true);
                while (video_player.IsDisp() == false)
                {
                    yield return null;
                }
            }

            SelectFirstItem();

            // The fade is requested only after the selection is made and any movie is showing.
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(0.5f);
            yield return null;
        }

        public override void Update()
        {



            //カーソルが有効
            {
                var event_system = GameObject.Find("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem>();
                if (IsActive())
                {
                    // The cursor is recovered only when nothing is selected or the selected
                    // control is inactive. For example, Right gives item 0 and Left gives item 1.
                    if (event_system.currentSelectedGameObject == null ||
                        event_system.currentSelectedGameObject.GetComponent<Selectable>().IsActive() == false)
                    {
                        if (MyInput.GetButtonDown(MyInput.Label.Right))
                        {
                            SelectItem(0);
                        }
                        else if (MyInput.GetButtonDown(MyInput.Label.Left))
                        {
                            SelectItem(1);
                        }
                    }
                }

            }

            // Cursor recovery runs before base.Update within the same frame.
            base.Update();

            // Cancel is checked every frame, even when IsActive() is false.
            if (MyInput.GetButtonDown(MyInput.Label.Cancel))
            {
                StartMenuCoroutine(ExitMenuCoroutine());
            }
        }


        /// <summary>
        /// Buttons are matched by object name; any other name does nothing.
        /// </summary>
        public override void OnClick(SelectableInterface button)
        {
            var obj = button.GetObject();
            //押したボタンはギャラリー
            if (obj.name == "ArtGallery")
            {
                StartMenuCoroutine(StartNovelScene());
                SoundManager.Instance.PlaySE(Label.SE.CLICK, 0, 1.0f);
            }
            if (obj.name == "ConcertHall")
            {
                {
                    StartMenuCoroutine(ToOtherScene("ConcertHallScene"));
                    SoundManager.Instance.PlaySE(Label.SE.CLICK, 0, 1.0f);

                }
            }
        }


        /// <summary>
        /// Never finishes: it yields every frame until Unity stops it when this object is
        /// destroyed.
        /// </summary>
        IEnumerator StartNovelScene()
        {

            Event.NovelUtil.set_param(3840, 2160, "scenario_ss/");
            SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("ss19");
            SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
            SoundManager.Instance.PlaySE(Label.SE.CLICK, 0, 1.0f);

            while (true)
            {
                yield return null;
            }
        }


        /// <summary>
        /// Requests a black fade and waits while isChanging() is true, then waits 0.2 s in real
        /// time so timeScale has no effect, and only then loads the scene.
        /// </summary>
        IEnumerator ToOtherScene(string scene_name)
        {

            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
            {
                yield return null;
            }
            yield return new WaitForSecondsRealtime(0.2f);
            TransitionManager.LoadScene(scene_name);
            yield return null;
        }

        /// <summary>
        /// Same sequence as ToOtherScene, with the title scene fixed.
        /// </summary>
        IEnumerator ExitMenuCoroutine()
        {
            //フェードアウト開始
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
            {
                yield return null;
            }
            yield return new WaitForSecondsRealtime(0.2f);
            TransitionManager.LoadScene("TitleMenuScene");
            yield return null;
        }

    }


    /// <summary>
    /// 仕様に沿ったフォントサイズ・カーニングに変更できる
    /// 使用方法：
    /// そのままこのクラスをアタッチ、終わり
    /// </summary>
    public class FontReplacer : MonoBehaviour
    {
        class FontInfo
        {
            public string[] font_name = new string[8];
            public string[] mat_name = new string[8];
        }
        /// <summary>
        /// Set only by ForceSwapFont; once it is true, Update stops following the language setting.
        /// </summary>
        bool disable_auto_change = false;
        /// <summary>
        /// Cached by the first SwapFont and never searched for again once set, so later swaps reuse
        /// this entry whatever font is current.
        /// </summary>
        MenuFontDataManager.MenuFontData found_font_data_ = null;
        TMPro.TextMeshProUGUI text;

        /// <summary>
        /// Calling Update directly applies the font before the first frame renders.
        /// </summary>
        private void  Start()
        {
            text = GetComponent<TextMeshProUGUI>();
            Update();
        }

        public void Update()
        {
            if (disable_auto_change)
            {
                return;
            }
            if (SingletonMonoBehaviour<UserData>.Instance == null)
            {
                return;
            }
            // A swap runs once per language change; the starting lang_index_ of -1 forces the
            // first one.
            if (lang_index_ == SingletonMonoBehaviour<UserData>.Instance.LanguageIndex)
            {
                return;
            }

            if (text == null)
            {
                text = GetComponent<TextMeshProUGUI>();
            }
            if (text != null && SingletonMonoBehaviour<UserData>.Instance != null)
            {
                SwapFont(SingletonMonoBehaviour<UserData>.Instance.LanguageIndex);
                // This is recorded even when SwapFont finds no entry, so a failed lookup is not
                // retried every frame.
                lang_index_ = SingletonMonoBehaviour<UserData>.Instance.LanguageIndex;
            }
        }

        /// <summary>
        /// Applies the font at once and stops all automatic swaps from then on.
        /// </summary>
        public void ForceSwapFont(int lang_index)
        {
            SwapFont(lang_index);
            lang_index_ = lang_index;
            disable_auto_change = true;
        }

        void SwapFont(int lang_index)
        {
            TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();

            //最初にやる時はデータを探索しておく
            if (found_font_data_ == null)
            {
                // An exact JP font plus material match wins and ends the search. The first entry
                // with the same JP font and an empty JP material is kept as a fallback. Example:
                // entries A (font F, material "") and B (font F, material M) on text using F/M: A
                // is stored, then B replaces it and the loop breaks; with material N, A remains.
                foreach (var i in SingletonMonoBehaviour<MenuFontDataManager>.Instance.menu_font_list)
                {
                    if (i.font_name[(int)defs.LangIndex.JP] == text.font.name && i.mat_name[(int)defs.LangIndex.JP] == "" && found_font_data_ == null)
                    {
                        found_font_data_ = i;       //フォントは写っているけど、マテリアルがリセットされている場合だけ特殊な登録
                    }
                    if (i.font_name[(int)defs.LangIndex.JP] == text.font.name && i.mat_name[(int)defs.LangIndex.JP] == text.fontSharedMaterial.name)
                    {
                        found_font_data_ = i;
                        break;
                    }
                }
            }
            // With no matching entry the text keeps its font, and the search runs again on the
            // next swap.
            if (found_font_data_ == null)
            {
                return;
            }


            // Assets load from a Resources "Font/" folder; the "as" cast yields null if the asset
            // is missing or of another type.
            text.font = Resources.Load("Font/" + found_font_data_.font_name[lang_index]) as TMP_FontAsset;
            // An empty material name keeps the current shared material.
            if (found_font_data_.mat_name[lang_index] != "")
            {
                text.fontSharedMaterial = Resources.Load("Font/" + found_font_data_.mat_name[lang_index]) as Material;
            }

            DisableSubMeshRaycast();
        }

        //プレハブから生成した場合、SubMeshUI付きで子要素が生成されてしまうが、これだとうまくMyButtonとの組み合わせがうまく行かない
        //（SubMeshUI側にCanvasRendererがアタッチされており、MyButton側で読み取り失敗する）
        //よってサブメッシュを破棄することとした
        void DisableSubMeshRaycast()
        {
            for (int index = 0; index < transform.childCount; index++)
            {
                var sub_mesh = transform.GetChild(index).GetComponent<TMP_SubMeshUI>();

                if (sub_mesh)
                {
                    // Destroy is deferred to the end of the frame, so the child count and indices
                    // stay stable during this loop.
                    Destroy(sub_mesh.gameObject);
                }
            }
        }

        int lang_index_ = -1;
    }// class

}// MyApplication
