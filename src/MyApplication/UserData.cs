/*
 * Holds persistent player data: option flags, story flags keyed by name, hashes of text already
 * read, recent voice lines, volumes, save-slot indices and the screen resolution. Start applies
 * default values first and then overwrites them from the "sys_save" file, so fields missing from
 * older files keep their defaults. One Serialize routine handles both loading and saving. Each
 * field is gated by a version check, so the field order defines the file layout. SaveSystemData
 * writes the current version and returns SaveRequestManager's request handle. Update retries
 * queued Steam achievements once per second.
 */
using UnityEngine;

using System.Collections.Generic;

namespace MyApplication
{
  //フラグやコンフィグ、声の再生リストをここで保持する。
  public class UserData : SingletonMonoBehaviour <UserData>
  {
    public Material switch_movie_mul_mat;
    public Material switch_movie_mat;

    public static int MAX_TEXT_PUT_DELAY = 60; //OptionMenuから移動
    public static int MAX_PAGE_DELAY = 5000; //OptionMenuから移動
    public static int MIN_PAGE_DELAY = 500; //OptionMenuから移動
    /// <summary>
    /// 5000 - 500 = 4500, so the default page delay, which is half of this, is 2250.
    /// </summary>
    public static int PAGE_DELAY_OPT_MAX = MAX_PAGE_DELAY - MIN_PAGE_DELAY; //OptionMenuから移動

    //バージョン番号管理
    //開発中に変数入れ替え等が避けられない場合は、このバージョンで対応。
    static int USER_DATA_VERSION_DEV_00 = 0;
    static int USER_DATA_VERSION_DEV_01 = 1;
    static int USER_DATA_VERSION_DEV_02 = 2;

    // 変更前の番号で固定
    static int USER_DATA_VERSION_FOR_EN = 2;
    static int USER_DATA_VERSION_JP     = 4;            //JPはデータ構造が開発中のものと差異が出たので、新規バージョン番号を振る。

    //その後の実績
    static int USER_DATA_VERSION_MULTI_LANG      = 5;   //言語リスト追加含む
    static int USER_DATA_VERSION_JP_MANUAL_SAVE_INDEX    = 6;   //手動セーブのインデックス用
    static int USER_DATA_VERSION_CH_SAVE_LANG_INDEX      = 7;   //繁中リリース用のセーブデータ内の言語情報
    static int USER_DATA_VERSION_CH_SAVE_RESOLUTION      = 8;   //繁中リリース用の解像度情報

    /// <summary>
    /// Saves are always written with version 8. Loading reads a field only when the stored version
    /// is at least that field's constant.
    /// </summary>
    static int USER_DATA_CURRENT_VERSION = USER_DATA_VERSION_CH_SAVE_RESOLUTION;

    //------------------------------------------------------------
    // ボイス再生情報
    //------------------------------------------------------------
    public class VoiceInfo
    {
      public Label.VOICE voice_id = Label.VOICE.INVALID;
      public string message = "";
      public string speaker = "";
      public int lang_index = 0;
    }

    //------------------------------------------------------------
    /**
      　解像度リスト用のクラス
    */
    //------------------------------------------------------------
    public class ResolutionInfo
    {
      public int x;
      public int y;
      public Label.SystemMessage message;

      public ResolutionInfo(int x, int y, Label.SystemMessage message)
      {
        this.x = x;
        this.y = y;
        this.message = message;
      }

      /**
        有効な解像度かどうか
      */
      public bool IsValid
      {
        get
        {
          // 画面解像度の最大値を調べる
          int w = 0;
          int h = 0;
          // Maximum width and maximum height are found separately, so on a display list whose
          // largest mode is 1920x1080, 2048x1152 is invalid. If Screen.resolutions is empty, both
          // stay 0 and every entry is invalid.
          foreach (var resolution in Screen.resolutions) {
            if(w < resolution.width)
            {
              w = resolution.width;
            }
            if(h < resolution.height)
            {
              h = resolution.height;
            }
          }

          return (x <= w && y <= h);
        }
      }
    }

    /// <summary>
    /// The constructor argument only reserves capacity; Awake adds the NUM elements that GetFlag
    /// and SetFlag index into.
    /// </summary>
    private List<bool> flags_ = new List<bool>((int)Flags.NUM);
    private HashSet<int> read_messages = new HashSet<int>(); //既読テキストのタグのハッシュ
    private List<string> achievementRequests = new List<string>();

    protected override void Awake()
    {
      for(int i = 0; i < (int)Flags.NUM; ++i)
      {
        flags_.Add(false);
      }

      // Every slot gets an object before any load, because Serialize writes into each slot's
      // fields.
      for(int i = 0; i < voice_info_list.Length; ++i)
      {
        voice_info_list[i] = new VoiceInfo();
      }

      base.Awake();
    }

    public enum Flags : int
    {
      LANG_EN_,
      LANG_JP_,
      LANG_DUMMY_00,
      LANG_DUMMY_01,
      LANG_DUMMY_02,
      LANG_DUMMY_03,
      LANG_DUMMY_04,
      LANG_DUMMY_05,
      LANG_DUMMY_06,
      TEXT_SKIP_CLICKWAIT,
      TEXT_SKIP_CLICKWAIT_ALREADY_READ,
      SKIP_DISPITE_READ_OR_NOT,
      END_SKIP_ON_SELECTION,
      ENABLE_AUTO_SAVE_SELECT, //選択肢押下時にオートセーブする
      ENABLE_AUTO_SAVE_TITLE, //章タイトル表示時にオートセーブする。
      MUTE_GISELLE,
      MUTE_MICHEL,
      MUTE_NELLIE,
      MUTE_MELL,
      MUTE_JACOPO,
      MUTE_MORGANA,
      MUTE_YUKIMASA,
      MUTE_PAULINE,
      MUTE_MARIA,
      MUTE_OTHER,
      DISABLE_DUCKING,
      SWAP_DECIDE_BUTTON_FOR_EN,
      DISABLE_VIBRATION,
      FIRST_BOOT_END,
      NUM,
    };

    public bool GetFlag(Flags flag)
    {
      return flags_[(int)flag];
    }

    public void SetFlag(Flags flag, bool value)
    {
      flags_[(int)flag] = value;
    }

    public void AddReadTextTag(string tag)
    {
      // Only the first 4 bytes of the MD5 digest are kept, so different tags can map to the same
      // int. IsAlreadyRead must hash in exactly the same way.
      read_messages.Add(System.BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(tag)), 0)); //タグのIDのハッシュ(実行毎に変わらないもの)
    }

    public bool IsAlreadyRead(string tag)
    {
      int hash = System.BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(tag)), 0);
      return read_messages.Contains(hash);
    }

    public int TextPutDelay
    {
      get
      {
        return text_put_delay_;
      }
      set
      {
        text_put_delay_ = value;
      }
    }

    public int WindowOpacity
    {
      get
      {
        return window_opacity;
      }
      set
      {
        window_opacity = value;
      }
    }

    public int TextPageDelay
    {
      get
      {
        return text_page_delay_;
      }
      set
      {
        text_page_delay_ = value;
      }
    }

    public float BgmVolume
    {
      get
      {
        return bgm_volume_;
      }
      set
      {
        bgm_volume_ = value;
      }
    }

    public float SeVolume
    {
      get
      {
        return se_volume_;
      }
      set
      {
        se_volume_ = value;
      }
    }

    public int LastAutoSavedIndex
    {
      get
      {
        return last_auto_saved_index_;
      }
      set
      {
        last_auto_saved_index_ = value;
      }
    }

    public int LastQuickSavedIndex
    {
      get
      {
        return last_quick_saved_index_;
      }
      set
      {
        last_quick_saved_index_ = value;
      }
    }

    public int LastSavedIndex
    {
      get
      {
        return last_saved_index_;
      }
      set
      {
        last_saved_index_ = value;
      }
    }

    public int LastManualSavedIndex
    {
      get
      {
        return last_manual_saved_index_;
      }
      set
      {
        last_manual_saved_index_ = value;
      }
    }

    private int text_put_delay_ = MAX_TEXT_PUT_DELAY / 2;
    private int window_opacity = 80;
    private int text_page_delay_ = PAGE_DELAY_OPT_MAX / 2;
    private float bgm_volume_ = 1.0f;
    private float se_volume_ = 1.0f;
    private int lang_index;

    private int last_auto_saved_index_ = -1;
    private int last_quick_saved_index_ = -1;  //前回のクイックセーブ。
    private int last_saved_index_ = -1;  //前回通常セーブ。
    private int last_manual_saved_index_ = -1; //前回の通常手動セーブを保持。

    private string SystemDataFileName
    {
      get { return NovelSceneMain.GetSaveDirName() + "/sys_save"; }
    }

    void Start()
    {
      // Defaults are applied before the file is read. If BeginLoad fails, for example because
      // there is no file yet, the defaults stay.
      Physics.autoSimulation = false;
      SetToDefaultLang();
      SetToDefaultConfig();

      BinarySerializer bin = new BinarySerializer();
      if(bin.BeginLoad(SystemDataFileName))
      {
        Serialize(bin);
        bin.EndLoad();
      }

      OnAfterLoad();

      // for steam.
      this.gameObject.AddComponent<SteamManager>();
    }

    public int LanguageIndex
    {
      get { return lang_index; }
      set { lang_index = value; }
    }

    Dictionary<string, int> novel_flag_list = new Dictionary<string, int>();

    public void SetToDefaultConfig()
    {
      for(int i = 0; i < flags_.Count; ++i)
      {
        flags_[i] = false;
      }

      // This flag is forced on after every reset to defaults.
      flags_[(int)Flags.SWAP_DECIDE_BUTTON_FOR_EN] = true; //常時true

      TextPutDelay = MAX_TEXT_PUT_DELAY / 2;
      WindowOpacity = 80; //80%
      TextPageDelay = PAGE_DELAY_OPT_MAX / 2;
      BgmVolume = 1.0f;
      SeVolume = 1.0f;

      //デフォルトの解像度を設定
      SetDefaultResolution();

      is_fullscreen = false;
    }
    public void SetToDefaultLang()
    {
      // OS言語から初期言語を決める
      if (Application.systemLanguage == SystemLanguage.Japanese) {
        lang_index = (int)defs.LangIndex.JP; //JA
      }else if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified) {
        lang_index = (int)defs.LangIndex.CH_SC; //簡体字中国語
      }else if (Application.systemLanguage == SystemLanguage.ChineseTraditional) {
        lang_index = (int)defs.LangIndex.CH_TC; //繁体字中国語
      }else if (Application.systemLanguage == SystemLanguage.French) {
        lang_index = (int)defs.LangIndex.FR; //フランス語
      }else{
        lang_index = (int)defs.LangIndex.EN; //EN
      }

      CheckDisableLangChange();
    }

    /// <summary>
    /// Unlike Start, this also applies the loaded resolution to the screen.
    /// </summary>
    public void LoadSystemData(ref byte[] systemDataBytes)
    {
      BinarySerializer bin = new BinarySerializer();
      if(bin.BeginLoad(ref systemDataBytes))
      {
        Serialize(bin);
        bin.EndLoad();
      }
      OnAfterLoad();

      //ここで解像度を適用、解像度の設定をデータから取得して適用する。
      SingletonMonoBehaviour<UserData>.Instance.SetResolution();
    }


    void OnAfterLoad()
    {
      // セーブデータを読んだ直後に呼びたい処理はここに置く
    }

    public SaveRequestManager.RequestHandle SaveSystemData()
    {
      BinarySerializer serializer = new BinarySerializer();
      serializer.BeginSave(USER_DATA_CURRENT_VERSION);
      Serialize(serializer);
      byte[] systemDataBytes = null;
      serializer.EndSave(out systemDataBytes);
      Debug.Log("attempting to save " + systemDataBytes.Length.ToString() + " bytes...");

      return SaveRequestManager.Instance.RequestSystemSave(systemDataBytes);
    }

    private float steamTimer = 0;

    void Update() {

      bool result = false;

      steamTimer -= Time.unscaledDeltaTime;
      // steamTimer counts down in unscaled time and is reset to 1, so the queue is processed at
      // most once per second and only after Steam has initialised.
      if (SteamManager.Initialized && steamTimer<0) {
        steamTimer=1;

        // The loop runs backwards so RemoveAt(i) does not shift entries that are still to be
        // visited.
        for (int i=achievementRequests.Count-1; i>=0;i--){
          string tag = achievementRequests[i];
          // The single "|" runs both Steam calls every time. A request leaves the queue if either
          // call returns true; otherwise it is tried again a second later.
          if (result | Steamworks.SteamUserStats.SetAchievement(tag) | Steamworks.SteamUserStats.StoreStats()) //更新リクエスト一応行っておく
          {
            achievementRequests.RemoveAt(i);
          }
        }
      }
    }

    // この下にフラグ追加
    void Serialize(BinarySerializer se)
    {
      int flag_num = (int)Flags.NUM; //追加が発生しうるフラグ数
      if (USER_DATA_VERSION_DEV_01 <= se.VersionCode) {
        // From version 1 on, the flag count is stored, so files written with fewer flags load only
        // that many. The count read must not exceed Flags.NUM, the length of flags_.
        se.Serialize(ref flag_num);
      } else {
        //古いバージョンではフラグ数を固定
        flag_num = 15;
      }

      for (int i = 0; i < flag_num; ++i) {
        bool flag = flags_[i];
        se.Serialize(ref flag);
        flags_[i] = flag;
      }

      if(se.VersionCode >= USER_DATA_VERSION_MULTI_LANG)
      {
        se.Serialize(ref lang_index);
      }
      else if(flags_[(int)Flags.LANG_JP_] == true)
      {
        lang_index = (int)defs.LangIndex.JP;
      }
      else
      {
        lang_index = (int)defs.LangIndex.EN;
      }
      CheckDisableLangChange();

      se.Serialize (ref text_put_delay_);
      se.Serialize (ref window_opacity);
      se.Serialize (ref text_page_delay_);
      se.Serialize (ref bgm_volume_);
      se.Serialize (ref se_volume_);

      //AutoSave関連
      se.Serialize (ref last_auto_saved_index_);
      se.Serialize (ref last_quick_saved_index_);
      se.Serialize (ref last_saved_index_);
      if(USER_DATA_VERSION_JP_MANUAL_SAVE_INDEX <= se.VersionCode)
      {
        se.Serialize (ref last_manual_saved_index_);
      }


      //フラグ関連
      if (USER_DATA_VERSION_DEV_01 <= se.VersionCode) {
        //ここの列挙以外をDictionaryに突っ込んで可変して、フラグが追加される形にする。

        int novel_flag_num = novel_flag_list.Count;
        se.Serialize(ref novel_flag_num);
        // On load the dictionary is replaced, not merged. A duplicate key in the data would make
        // Add throw.
        if(se.IsLoad)
        {
          novel_flag_list.Clear();

          for (int i = 0; i < novel_flag_num; ++i)
          {
            string key = "";
            int value = 0;
            se.Serialize( ref key );
            se.Serialize( ref value );
            novel_flag_list.Add(key, value);
          }
        }
        else
        {
          foreach (KeyValuePair<string, int> kvp in novel_flag_list)
          {
            string key = kvp.Key;
            int value = kvp.Value;
            se.Serialize( ref key );
            se.Serialize( ref value );
          }
        }

        //既読情報置き場所をハッシュ化した上でHashSetに
        if(USER_DATA_VERSION_FOR_EN <= se.VersionCode)
        {
          // From version 2 the set is serialized in one call; only version-1 files use the
          // count-plus-ints layout below. Files older than version 1 skip this whole block.
          se.Serialize(ref read_messages);
        }
        else
        {
          int read_messages_num = read_messages.Count;
          se.Serialize(ref read_messages_num);
          if(se.IsLoad)
          {
            read_messages.Clear();
            int message_id = 0;

            for (int i = 0; i < read_messages_num; ++i)
            {
              se.Serialize(ref message_id );
              read_messages.Add(message_id);
            }
          }
          else
          {
            foreach(int id in read_messages)
            {
              int _id = id;
              se.Serialize(ref _id);
            }
          }
        }
      }

      //SoundManagerに持つものを直列化する
      if(USER_DATA_VERSION_DEV_02 <= se.VersionCode)
      {
        SoundManager.Instance.master_volume.Serialize(se);
      }

      if(USER_DATA_VERSION_JP <= se.VersionCode)
      {
        // All 100 slots are written and read, empty ones included; lang_index is part of the
        // record only from version 7.
        for(int i = 0; i < voice_info_list.Length; ++i)
        {
          int id = (int)voice_info_list[i].voice_id;
          se.Serialize(ref id);
          voice_info_list[i].voice_id = (Label.VOICE)id;
          se.Serialize(ref voice_info_list[i].message);
          se.Serialize(ref voice_info_list[i].speaker);

          if(USER_DATA_VERSION_CH_SAVE_LANG_INDEX <= se.VersionCode)
          {
            se.Serialize(ref voice_info_list[i].lang_index);
          }
        }
      }

      //中国語リリースとの際に追加したもの
      if(USER_DATA_VERSION_CH_SAVE_RESOLUTION <= se.VersionCode)
      {
        // resolution is an index into resolutionInfos, not a pixel size. SetResolution and the
        // getters below index the array with it directly, so it must stay within 0 to 4.
        se.Serialize(ref resolution);
        se.Serialize(ref is_fullscreen);
      }
    }

    void CheckDisableLangChange()
    {
    }

    public const int MAX_VOICE_SLOT_NUM = 100;

    [HideInInspector]
    public VoiceInfo[] voice_info_list = new VoiceInfo[MAX_VOICE_SLOT_NUM];

    /// <summary>
    /// Inserts the key or overwrites its existing value.
    /// </summary>
    internal void SetNovelFlag(string key, int value)
    {
      if( !novel_flag_list.ContainsKey( key ) ){
        novel_flag_list.Add(key, value);
      }else{
        novel_flag_list[key] = value;
      }
    }

    public void SetAchievement(string tag)
    {
      achievementRequests.Add(tag);
    }

    internal bool GetNovelFlag(string key, bool use_quiz = true)
    {
      if( novel_flag_list.ContainsKey( key ) ){
        return (novel_flag_list[key] != 0) ? true: false;
      }else{
        return false;
      }
    }

      #region copy flags
    /// <summary>
    /// Adds only the keys the target lacks; values already in the target are kept.
    /// </summary>
    internal void CopyNovelFlag( ref Dictionary<string, int> list )
    {
      foreach( KeyValuePair<string,int> pair in novel_flag_list )
      {
        if ( !list.ContainsKey( pair.Key ) )
        {
          list.Add( pair.Key, pair.Value );
        }
      }
    }
    #endregion copy flags

    /// <summary>
    /// The entries are in ascending size order, which SetDefaultResolution relies on.
    /// </summary>
    public readonly ResolutionInfo[] resolutionInfos = new ResolutionInfo[]
    {
     new ResolutionInfo(1280, 720, Label.SystemMessage.CONFIG_RES_HD),
     new ResolutionInfo(1600, 900, Label.SystemMessage.CONFIG_RES_HD_PLUS),
     new ResolutionInfo(1920, 1080, Label.SystemMessage.CONFIG_RES_HD_FULLHD),
     new ResolutionInfo(2048, 1152,Label.SystemMessage.CONFIG_RES_HD_QWXGA),
     new ResolutionInfo(3840, 2160, Label.SystemMessage.CONFIG_RES_HD_4K)
    };
    private int resolution;
    private bool is_fullscreen;

    public int Resolution
    {
      get { return resolution; }
      set { resolution = value; }
    }

    public bool IsFullScreen
    {
      get { return is_fullscreen; }
      set { is_fullscreen = value; }
    }

    /*
     解像度のデフォルト値を画面に収まる最適なものに設定する。
    */
    internal void SetDefaultResolution()
    {
      // Keeps the last valid entry no wider than 1920. On a 2560x1440 display, entries 0 to 3 are
      // valid but 2048 is too wide, so the result is 2 (1920x1080). If no entry is valid, it falls
      // back to 0.
      int index = 0;
      //画面に収まるなかで、横幅1920以下の最も大きな値をリストの中から探し出す
      for(int i = 0; i < resolutionInfos.Length; ++i)
      {
        if(resolutionInfos[i].IsValid)
        {
          if(resolutionInfos[i].x <= 1920)
          {
            index = i;
          }
        }
      }

      resolution = index;
      SetResolution();
    }

    internal void SetResolution()
    {
      var res = resolutionInfos[resolution];
      Screen.SetResolution(res.x, res.y, is_fullscreen);
    }

    internal ResolutionInfo GetActiveResolutionInfo()
    {
      return resolutionInfos[resolution];
    }

    internal bool GetIsLowResolutionMode()
    {
      var res = resolutionInfos[resolution];
      // With this table, only index 0 (1280x720) counts as low resolution.
      return (res.x <= 1280) ? true: false;
    }
  }
}
