/*
 * Runs the title menu: it reads the clear flags from UserData, picks the background music, lays
 * out the menu buttons and sends button clicks to scene changes or coroutines. Start fades the
 * screen in and checks two novel flags, "sf.sevenend" and "sf.sevenend_title". Together they
 * decide whether the Extras button and the alternate background appear at once. On the first title
 * visit after clearing, "sf.sevenend_title" is set, and the menu opens without Extras.
 * OpenExtraCoroutine then cross-fades to the full layout. Scene changes go through
 * TransitionManager.LoadScene, which maps "ExtraMenu" to the standalone scene name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using MyApplication.Event;

namespace MyApplication
{

  public class TitleMenuSeventhIndependent : ButtonGroup
  {
    /// <summary>
    /// Read once in Start from "sf.sevenend" and read again by OpenExtraCoroutine when it swaps the
    /// background after the delayed reveal.
    /// </summary>
    bool is_cleared = false;
    bool is_cleared_now = false;

    GameObject start_obj;
    GameObject heaven_obj;
    GameObject config_obj;
    GameObject load_obj;
    GameObject extra_obj;
    GameObject quit_obj;

    /// <summary>
    /// Button layout is a diagonal list: the first button sits at (BASE_POS_X, BASE_POS_Y) and each
    /// next button is moved by (POS_OFFSET_X, POS_OFFSET_Y).
    /// </summary>
    const float BASE_POS_X   = 96f;  // ボタンの基準位置もここで指定
    const float BASE_POS_Y   = -130f;
    const float POS_OFFSET_X = -58f;
    const float POS_OFFSET_Y = -100f;

    public override void Start()
    {
      base.Start ();      // 親クラスのボタンの初期化？


      start_obj  = GameObject.Find("Start");
      heaven_obj = GameObject.Find("Royaume");
      config_obj = GameObject.Find("Config");
      load_obj   = GameObject.Find("Load");
      extra_obj  = GameObject.Find("Extras");
      quit_obj   = GameObject.Find("Quit");

      // The fade requests in this class use FadeManager in pairs: RequestFadeIn covers the screen
      // and RequestFadeOut uncovers it, so this call reveals the freshly loaded title.
      SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(0.5f);

      //今回見れるようになるのはここだけ
      is_cleared = SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.sevenend", true); //クリア

      if(is_cleared)
      {
        SoundManager.Instance.PlayBGM(Label.BGM._5_7_DAYS_IN_SUNSHINE__CORNFIELD_LOVE_, SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f, false, 0.0f, 1.0f);
      }
      else
      {
        SoundManager.Instance.PlayBGM(Label.BGM.SACKJO22___NON_MI_RICORDO, SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f, false, 0.0f, 1.0f);
      }

      //初回拡張タイトル
      bool is_first_title = is_cleared && !SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.sevenend_title", false); //クリア後初回タイトル

      //走っていたら、フラグ立てる
      if(is_first_title)
      {
        // Storing 1 makes GetNovelFlag return true from now on, so later title visits skip the
        // delayed reveal. The value lives in UserData's novel flag dictionary, which
        // UserData.Serialize writes out with the system data.
        SingletonMonoBehaviour<UserData>.Instance.SetNovelFlag("sf.sevenend_title", 1); //クリア後初回閲覧済
      }


      // On the first title visit after clearing, this passes false: Extras stays hidden and the
      // background stays unchanged until OpenExtraCoroutine calls both methods again with true.
      SetButtonStatus(is_cleared && !is_first_title); //追加出力の表示制御
      SwapImage(is_cleared && !is_first_title);

      // Layout and button state are set before Init and Activate, so the base class starts from
      // the final visible and active set of buttons.
      Init(true);
      Activate(true);

      if (is_first_title)
      {
        // 初エピ後、「追加出力」だけ表示するリザルトへ
        StartMenuCoroutine (OpenExtraCoroutine());
      }
    }

    /// <summary>
    /// Does nothing when false, so the scene's default sprite stays. When true, it replaces
    /// MainBGImage's sprite with entry 0 of the SpriteHolder list on the same object.
    /// </summary>
    private void SwapImage(bool is_cleared)
    {
      if(is_cleared)
      {
        // メイン画像を切り替え
        GameObject.Find("MainBGImage").GetComponent<Image>().sprite = GameObject.Find("MainBGImage").GetComponent<SpriteHolder>().sprite_list[0];
      }
    }

    private void SetButtonStatus(bool is_open_extra)
    {
      var text1 = extra_obj.transform.Find("Text");
      var text2 = extra_obj.transform.Find("Text2");

      // With Extras open, the buttons land at Start (96,-130), Royaume (38,-230), Config
      // (-20,-330), Load (-78,-430), Extras (-136,-530) and Quit (-194,-630).
      Vector2 pos = new Vector2(BASE_POS_X, BASE_POS_Y);
      Vector2 offset = new Vector2(POS_OFFSET_X,POS_OFFSET_Y);

      // 初回追加出力じゃないときは最初から表示
      if(is_open_extra)
      {
        start_obj.transform.SetLocalPositionXY(pos.x, pos.y);
        pos += offset;
        heaven_obj.transform.SetLocalPositionXY(pos.x, pos.y);
        pos += offset;
        config_obj.transform.SetLocalPositionXY(pos.x, pos.y);
        pos += offset;
        load_obj.transform.SetLocalPositionXY(pos.x, pos.y);
        pos += offset;
        extra_obj.transform.SetLocalPositionXY(pos.x, pos.y);
        pos += offset;
        quit_obj.transform.SetLocalPositionXY(pos.x, pos.y);

        extra_obj.SetActive(true);
        // Resets the button's visual and selection state, because the same object may have been
        // deactivated by an earlier call with false.
        extra_obj.GetComponent<MyButton>().SetNormalstate();
        extra_obj.GetComponent<MyButton>().interactable = true;
        extra_obj.GetComponent<MyButton>().SetUnselectableFlag(false);
        extra_obj.GetComponent<MyButton>().SetAutoControl();
        // 色味も元に戻す
        text1.GetComponent<TextMeshProUGUI>().color = new Color(0.80784315f, 0.80784315f, 0.80784315f);
        text2.GetComponent<TextMeshProUGUI>().color = new Color(0.80784315f, 0.80784315f, 0.80784315f);
        // The early return keeps the hidden-Extras layout below from overwriting these positions.
        return;
      }

      //-----------------------------
      // 初回追加出力のときは表示開始位置を変える

      // いったんリストの微妙に下あたりに表示する
      pos += offset/2f;

      // 通常各メニューの手前までを表示
      start_obj.transform.SetLocalPositionXY(pos.x, pos.y);
      // Half an offset is added first, so the five remaining buttons stay spread over the same
      // area: Start (67,-180), Royaume (9,-280), Config (-49,-380), Load (-107,-480), Quit
      // (-165,-580).
      pos += offset;
      heaven_obj.transform.SetLocalPositionXY(pos.x, pos.y);
      pos += offset;
      config_obj.transform.SetLocalPositionXY(pos.x, pos.y);
      pos += offset;
      load_obj.transform.SetLocalPositionXY(pos.x, pos.y);
      pos += offset;
      quit_obj.transform.SetLocalPositionXY(pos.x, pos.y);

      // Deactivating Extras removes it from view and from selection until SetButtonStatus(true)
      // runs.
      extra_obj.SetActive(false);
    }

    /// <summary>
    /// Picks the action by GameObject name, so the strings here must match the names looked up in
    /// Start.
    /// </summary>
    public override void OnClick(SelectableInterface button)
    {
      GameObject obj = button.GetObject();
      if (obj.name == "Start") {
        NovelUtil.set_param (800f, 600f, "scenarioFD/");
        // A save index of -1 starts the scenario fresh at the given jump tag rather than from a
        // save slot. TransitionManager then fades to black and loads NovelScene.
        TransitionManager.Instance.RequestNovelScene (defs.START_SCENARIO_SEVENTH, -1, defs.START_TAG_SEVENTH);

        SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f);

        SoundManager.Instance.PlaySE(Label.SE.CLICK);
      } else if (obj.name == "Royaume") {
        TitleMenuSeventh.OpenRoyaumeURL();
      } else if (obj.name == "Config"){
        StartMenuCoroutine(ToOtherScene ("OptionMenuScene"));
      } else if (obj.name == "Load"){
        StartMenuCoroutine(LoadGameCoroutine());
      } else if (obj.name == "Extras"){
        StartMenuCoroutine(ToOtherScene ("ExtraMenu"));
      } else if (obj.name == "Quit"){
        // The music fade runs alongside the quit coroutine instead of waiting for it.
        StartMenuCoroutine(TitleMenuRoot.QuitGameCoroutine());
        SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f);
      }
    }

    /// <summary>
    /// Waits until the black fade has fully covered the screen before loading, so the scene switch
    /// is not visible. The scene name passes through TransitionManager's remapping.
    /// </summary>
    System.Collections.IEnumerator ToOtherScene(string scene_name)
    {
      SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
      while(SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
      {
        yield return null;
      }

      TransitionManager.LoadScene (scene_name);
      yield return null;
    }

    /// <summary>
    /// Covers the title with a quick 0.2 s black fade and instantiates the SaveMenu prefab in load
    /// mode. It polls IsFinished once per frame, then destroys the menu and uncovers the title
    /// again. If the player loads a save, the scene change is up to SaveMenu.
    /// </summary>
    System.Collections.IEnumerator LoadGameCoroutine()
    {
      SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.2f);
      while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging()) {
        yield return null;
      }

      GameObject prefab_save_menu = (GameObject)Resources.Load ("SaveMenu");
      GameObject obj_save_menu = Instantiate (prefab_save_menu);
      SaveMenu save_menu = obj_save_menu.GetComponentInChildren<SaveMenu>();
      save_menu.SetLoadMode();
      while(!save_menu.IsFinished)
      {
        yield return null;
      }
      Destroy(obj_save_menu);

      SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(0.5f);

      yield return null;
    }

    /// <summary>
    /// Holds the reduced menu on screen for 2 s, starts a 0.5 s cross fade, and then rebuilds the
    /// layout one frame later while the fade is running.
    /// </summary>
    System.Collections.IEnumerator OpenExtraCoroutine()
    {
      yield return new WaitForSeconds(2f);

      GameObject.Find("EndingListUI");

      SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_CROSS, 0.5f);

      yield return null;

      SetButtonStatus(true);
      SwapImage(is_cleared);

      // The 2 s fade-out is awaited in full, so the coroutine ends only after the full menu is
      // completely visible.
      SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(2f); //フェード完了まで引っ張る

      while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging()) {
        yield return null;
      }

      yield return null;
    }
  }
}     // namespace END
