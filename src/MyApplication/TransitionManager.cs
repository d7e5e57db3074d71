/*
 * Controls scene changes with a two-state machine, FADEIN then FADEOUT, driven each frame from
 * Update. A request stores the target scene type in nextScene_ and starts a fade to cover the
 * screen. Update_FadeIn then waits for FadeManager to finish before loading the scene and
 * uncovering it. The novel scene's startup arguments stay in novelscene_init_data_ for the next
 * scene to read. The static LoadScene maps generic scene names to the standalone title and extras
 * scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

namespace MyApplication
{
  public class TransitionManager : SingletonMonoBehaviour <TransitionManager>
  {
    public List< BinarySerializerStack > back_target_stack_ = new List<BinarySerializerStack> (); //NovelScneManの共通プレハブから移動

    public bool back_jump_saved_flag_;

    private StateMachine<StateEnum> stateMachine;

    enum SceneTypeEnum
    {
      TITLE_SCENE,      //未使用
      BACK_FROM_BATTLE,
      NOVEL_SCENE,
      BATTLE_SCENE,
      SCENE_INVALID,
    }

    private GameObject stageRoot_;

    /// <summary>
    /// Arguments for the novel scene. A savedata_index of -1 means no save slot, and both
    /// constructors set that value.
    /// </summary>
    public class NovelSceneInitData
    {
      public string script_name;
      public string jump_target;
      public int    savedata_index;
      public bool   is_back_load;

      public NovelSceneInitData()
      {
        script_name = "";
        jump_target = "";
        savedata_index  = -1;
      }

      public NovelSceneInitData( string script_name, string jump_target )
      {
        this.script_name = script_name;
        this.jump_target = jump_target;
        this.savedata_index = -1;
      }
    }
    public NovelSceneInitData novelscene_init_data_ = new NovelSceneInitData();

    private SceneTypeEnum nextScene_ = SceneTypeEnum.SCENE_INVALID;

    public class BinarySerializerStack : BinarySerializer
    {
      public bool reserved_flag;
    }

    private float battle_in_time_;


    void Start()
    {
      stateMachine = new StateMachine<StateEnum>(this);

      // Only FADEIN and FADEOUT are registered with the state machine, so only those two states
      // run enter and update handlers here.
      stateMachine.Add(StateEnum.FADEIN, OnEnter_FadeIn, Update_FadeIn);
      stateMachine.Add(StateEnum.FADEOUT, OnEnter_FadeOut, Update_FadeOut);
      stateMachine.SetEnableTransiteToSameState(true);

      nextScene_ = SceneTypeEnum.SCENE_INVALID;
      is_battle_active_ = false;
      stageRoot_ = null;
    }

    void Update()
    {
      stateMachine.Update();
    }




    private void OnEnter_BattleIn()
    {
      battle_in_time_ = 0;
    }

    /// <summary>
    /// Uses unscaled time, so the 1.5 s delay still runs while Time.timeScale is 0.
    /// </summary>
    private void Update_BattleIn()
    {
      battle_in_time_ += Time.unscaledDeltaTime;

      if(battle_in_time_ > 1.5f)
      {
        FadeManager.instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_WHITE, 0.2f);
        stateMachine.SetNextState(StateEnum.FADEIN);
      }
    }

    /// <summary>
    /// Time is frozen while the screen fades out of a novel transition. Update_FadeIn sets it back
    /// to 1 once the scene has loaded.
    /// </summary>
    IEnumerator OnEnter_FadeIn()
    {
      switch(nextScene_)
      {
        case SceneTypeEnum.NOVEL_SCENE:
          Time.timeScale = 0.0f;
          break;

        case SceneTypeEnum.BATTLE_SCENE:
          break;
      }
      yield return null;
    }

    /// <summary>
    /// Runs every frame in FADEIN until FadeManager reports the fade is done; then it acts once and
    /// resets nextScene_. BACK_FROM_BATTLE has no case in the switch, so that request only moves
    /// the state to FADEOUT.
    /// </summary>
    private void Update_FadeIn()
    {
      if(FadeManager.instance.isChanging() == false)
      {
        stateMachine.SetNextState(StateEnum.FADEOUT);

       switch(nextScene_)
       {
         case SceneTypeEnum.BATTLE_SCENE:
         Time.timeScale = 1.0f;
         break;

         case SceneTypeEnum.NOVEL_SCENE:
         LoadScene( "NovelScene" );
         SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut (0.5f);
         Time.timeScale = 1.0f;
         break;

         case SceneTypeEnum.TITLE_SCENE: //未使用
         LoadScene( "TitleScene" );
         break;
       }

       nextScene_ = SceneTypeEnum.SCENE_INVALID;
      }
    }

    IEnumerator OnEnter_FadeOut()
    {
      FadeManager.instance.RequestFadeOut(0.5f);
      yield return null;
    }

    private void Update_FadeOut()
    {
    }

    /// <summary>
    /// Starts a black fade only if one is not already covering the screen, so an earlier fade-in is
    /// not restarted.
    /// </summary>
    public void RequestNovelScene(string script_name, int savedata_index = -1, string jump_target = "", bool is_back_load = false)
    {
      novelscene_init_data_.script_name = script_name; //修飾語は含まない。
      novelscene_init_data_.jump_target = jump_target;
      novelscene_init_data_.savedata_index = savedata_index;
      novelscene_init_data_.is_back_load = is_back_load;

      nextScene_ = SceneTypeEnum.NOVEL_SCENE;

      if(!SingletonMonoBehaviour<FadeManager>.Instance.IsFadeInState())
      {
        FadeManager.instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f); //フェードイン中でなければ黒フェードを開始する。
      }
      stateMachine.SetNextState(StateEnum.FADEIN);
    }


    /// <summary>
    /// Returns true in every state except FADEOUT, so callers see a transition until the new scene
    /// has been loaded.
    /// </summary>
    public bool IsChanging()
    {
      return (stateMachine.GetCurrentState() == StateEnum.FADEOUT) ? false : true;
    }

    public void RequestBackFromBattleScene()
    {
      nextScene_ = SceneTypeEnum.BACK_FROM_BATTLE;
      FadeManager.instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
      stateMachine.SetNextState(StateEnum.FADEIN);
    }

    private enum StateEnum
    {
      BATTLE_IN,
      FADEIN,
      FADEOUT,
    }

    bool is_battle_active_;
    public bool IsBattleSceneActive()
    {
      return is_battle_active_;
    }

    /// <summary>
    /// Every scene load in this class and the title menu goes through here. Only "TitleMenuScene"
    /// and "ExtraMenu" are renamed; all other names pass through unchanged.
    /// </summary>
    public static void LoadScene(string sceneName)
    {
      // 独立版ではタイトルとエクストラのシーンを差し替える
      if (sceneName == "TitleMenuScene")
      {
        sceneName = "TitleMenuSeventhIndependent";
      }
      else if (sceneName == "ExtraMenu")
      {
        sceneName = "ExtraMenuSeventh";
      }
      SceneManager.LoadScene(sceneName);
    }
  }
}
