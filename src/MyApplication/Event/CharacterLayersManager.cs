/*
 * Manages character sprites on the novel pages. Per-character state lives in a CharLayers store; a
 * layer ID is taken from it on first display, and a LayerID of -1 marks a character as hidden.
 * CharaDisp is the main path: it places the character, sets up slide-in offsets, aligns characters
 * according to dispalign_type, draws up to four image parts on the fore and/or back page through
 * NovelUtil, and can request a cross-fade from the NovelPageManager on "NovelSceneRoot". Update
 * must run every frame so moving characters are repositioned. Times arrive in milliseconds and are
 * divided by 1000 before reaching the motion and alignment calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace MyApplication.Event
{

    public class CharacterLayersManager
    {
        /// <summary>
        /// Caps how many space-separated storage tokens are drawn: index 0 is the body, 1 the face,
        /// and 2 and 3 become "CharaParts2" and "CharaParts3".
        /// </summary>
        static int PARTS_NUM = 4;

        /// <summary>
        /// Cross-fade length in milliseconds, used by CharaTrans() and by both erase methods;
        /// char_setopt overwrites it.
        /// </summary>
        int transtime_ = 300;
        /// <summary>
        /// Alignment and slide duration in milliseconds. CharaDisp sets it to 0 for its final
        /// alignment step and then restores it.
        /// </summary>
        int aligntime_ = 300;
        /// <summary>
        /// Passed unchanged as the acceleration argument of every move request made here.
        /// </summary>
        float alignaccel_ = -2;
        /// <summary>
        /// Grey multiplier used by PopDown to dim a character; each channel is 170/255, about
        /// 0.667.
        /// </summary>
        static Color popdowncolor = new Color(170.0f / 255.0f, 170.0f / 255.0f, 170.0f / 255.0f);
        int popdownceil = 170;

        /// <summary>
        /// Motion definitions keyed by motion name. AddMotionData fills it and keeps the first
        /// entry for a name. images_rewrite and the CharData move calls read it.
        /// </summary>
        Dictionary<string, LayerMotionData> motion_data_list = new Dictionary<string, LayerMotionData>();

        /// <summary>
        /// Registry of every character registered through char_reg; getCharData returns null for a
        /// name that was never registered.
        /// </summary>
        private CharLayers chara_datas = new CharLayers();

        /// <summary>
        /// When alignment moves run relative to screen shake. In DispAlignOne's back-page branch,
        /// only `no` (instant placement) and `simultaneous` (animated move) change positions;
        /// `before` and `after` only trigger the redraw.
        /// </summary>
        enum DispAlignType
        {
            simultaneous,               //画面揺れと同時に移動させる
            before,                     //画面揺れの前に移動させる
            after,                      //画面揺れの後で移動させる
            no,                         //使わない
        };

        /// <summary>
        /// With the default `no`, CharaDisp and CharaErase do not realign the other displayed
        /// characters.
        /// </summary>
        DispAlignType dispalign_type=DispAlignType.no;

        void Start()
        {

        }

        /// <summary>
        /// Forwards to every registered character in the list; unlike PopUpAll, there is no LayerID
        /// check here.
        /// </summary>
        public void OnGUI()
        {
            foreach (var kv in chara_datas.getCharaList())
            {
                kv.Value.OnGUI();
            }
        }

        /// <summary>
        /// When a character's Update reports a change, both pages are redrawn with
        /// set_position_only true. Sprites are only moved, not reloaded.
        /// </summary>
        public void Update()
        {
            foreach (var kv in chara_datas.getCharaList())
            {
                if (kv.Value.Update(motion_data_list, aligntime_, alignaccel_))
                {
                    images_rewrite(kv.Value, true, false,true);
                    images_rewrite(kv.Value, false, false,true);

                }

            }

        }

        /// <summary>
        /// dispalign must match an enum name exactly, case included. For example "after" selects
        /// DispAlignType.after. An unknown string leaves the previous type in place, but the three
        /// timings are still overwritten.
        /// </summary>
        public void char_setopt(string dispalign, int transtime, int aligntime, float alignaccel)
        {
            transtime_ = transtime;
            aligntime_ = aligntime;
            alignaccel_ = alignaccel;

            foreach (DispAlignType t in Enum.GetValues(typeof(DispAlignType)))
            {
                if (t.ToString() == dispalign)
                {
                    dispalign_type = t;
                }
            }
        }

        /// <summary>
        /// True for any registered character, whether or not it is currently displayed.
        /// </summary>
        public bool IsContainsChar(string name)
        {
            return (chara_datas.getCharData(name)!=null);
        }

        public void CharaTrans()
        {
            CharaTrans(transtime_);
        }

        /// <summary>
        /// Converts milliseconds to seconds, so 300 becomes a 0.3 s cross-fade. NovelSceneRoot must
        /// exist, or the GetComponent call fails.
        /// </summary>
        public void CharaTrans(int trans_time)
        {
            GameObject scene_root = GameObject.Find("NovelSceneRoot");
            NovelPageManager manager = scene_root.GetComponent<NovelPageManager>();
            manager.RequestCrossFadeTransition(trans_time/1000f);
        }


        /// <summary>
        /// キャラを君の目の前に表示する
        /// </summary>
        /// <param name="name"></param>										キャラ名
        /// <param name="storage"></param>									テクスチャ名（スペース区切りで基本,表情,追加で書く
        /// <param name="posx"></param>										位置 left,right,center,text(文字で指定したとき)
        /// <param name="opacity"></param>									不透明度0-255
        /// <param name="page_is_fore"></param>								前景か背景か
        /// <param name="override_initpos"></param>							初期位置オフセットを上書きするか
        /// <param name="initpos"></param>									初期位置オフセットの書き換え先
        /// <param name="trans_flag"></param>								画面遷移をおこなうか？
        /// <param name="fliplr"></param>									反転させるか？
        /// <param name="from"></param>										どこから表示を開始するか(left,right,top,bottom)
        /// <param name="color"></param>									色乗算するカラー
        public void CharaDisp(string name, string storage, string posx, int opacity, bool page_is_fore
            ,bool override_initpos,Vector2 initpos, bool trans_flag,bool fliplr,string from,Color in_color,Vector3 gamma)
        {
            // Unregistered names return silently; nothing is drawn.
            var chara_data = chara_datas.getCharData(name);
            bool new_flag = false;
            if (chara_data == null)
            {
                return;
            }
            // First display: a fresh layer is assigned and position, offsets, pin, motion and
            // opacity are reset. Opacity is only stored here, so later calls for an already shown
            // character do not change the stored value.
            if (chara_data.LayerID == -1)
            {
                chara_data.PosOrder = -1;//座標の入れ替えが起こらないように一時的に-1に
                chara_data.LayerID = chara_datas.getFreeLayerID();
                chara_data.Relpos = Vector2.zero;
                chara_data.InitPosOffset = Vector2.zero;
                new_flag = true;
                chara_data.Pinned = false;
                chara_data.MotionName = "";
                chara_data.LastposX.Reset();
                chara_data.DispPos.Reset();
                chara_data.Opacity= opacity;

                // No free layer is left: the character stays hidden, but the fields reset above
                // remain changed.
                if (chara_data.LayerID == -1)
                {
                    return;
                }
            }

            chara_data.CeilColor = in_color;
            chara_data.Gamma= gamma;
            chara_data.Fliplr = fliplr;

            // Resolves posx (left, right, center or a text position) inside CharLayers before any
            // alignment reads the X.
            chara_datas.setNewPosX(name, posx);

            GameObject scene_root = GameObject.Find("NovelSceneRoot");
            NovelPageManager manager = scene_root.GetComponent<NovelPageManager>();

            string[] tex = storage.Split(' ');
            var pose_data = chara_data.pose_data["base"];

            //初期位置の上書きを行うか
            if (override_initpos || (from != ""))
            {
                // New character: initpos becomes the offset, and two moves of aligntime_ seconds
                // are queued. The first goes to a point off one side and the second returns to
                // zero. For example, "left" with aligntime_ 300 passes (-800,0) and then (0,0),
                // each 0.3 s. Any other `from` value queues two zero-time moves to (0,0), so no
                // slide happens.
                if (new_flag)
                {
                    chara_data.InitPosOffset = initpos;
                    switch (from)
                    {
                        case "left":
                            chara_data.SetRelPosOffset(-800, 0, aligntime_/1000f, alignaccel_,motion_data_list);
                            chara_data.SetRelPosOffset(0, 0, aligntime_/1000f, alignaccel_, motion_data_list);

                            break;
                        case "right":
                            chara_data.SetRelPosOffset(800, 0, aligntime_/1000f, alignaccel_, motion_data_list);
                            chara_data.SetRelPosOffset(0, 0, aligntime_/1000f, alignaccel_, motion_data_list);
                            break;
                        case "bottom":
                            chara_data.SetRelPosOffset(0, 600, aligntime_/1000f, alignaccel_, motion_data_list);
                            chara_data.SetRelPosOffset(0, 0, aligntime_/1000f, alignaccel_, motion_data_list);
                            break;
                        case "top":
                            chara_data.SetRelPosOffset(0, -600, aligntime_/1000f, alignaccel_, motion_data_list);
                            chara_data.SetRelPosOffset(0, 0, aligntime_/1000f, alignaccel_, motion_data_list);
                            break;
                        default:
                            chara_data.SetRelPosOffset(0, 0, 0, alignaccel_, motion_data_list);
                            chara_data.SetRelPosOffset(0, 0, 0, alignaccel_, motion_data_list);
                            break;
                    }
                 
                }
                else
                {
                    // Existing character: the current target is re-expressed against the new
                    // initpos. For example, a target x of 50 with an old offset x of 20 gives
                    // move_x 30. Y also adds the base pose's InitPos.y.
                    Vector2 orig = chara_data.InitPosOffset;
                    var move_x = chara_data.RelposOffsetTarget.x - orig.x;

                    var move_y = chara_data.RelposOffsetTarget.y + chara_data.pose_data["base"].InitPos.y - orig.y;
                    chara_data.InitPosOffset = initpos;
                    chara_data.SetRelPosOffset(move_x, move_y, aligntime_/1000f, alignaccel_, motion_data_list);


                }
            }

            // Stored before drawing because images_rewrite reads the parts from Storage.
            chara_data.Storage = storage;

            //表示立ち位置調整オプションがオンになっていたら対応する
            if (this.dispalign_type != DispAlignType.no)
            {
                //新規キャラがバックに出て，Startで即トランスするのであれば，残りの生きてるキャラを
                //移動するようにしないと終わってからポジションが変化する。
                //なので適切な前か後に移動させる
                if ((page_is_fore == false) && (new_flag == true))
                {
                    // no_align_flag forces the new back-page character straight to its aligned X
                    // before DispAlign animates the others.
                    DispAlignOne(chara_data, page_is_fore, false, false, true);
                }


                // Realigns every displayed character, including the new one, on the requested
                // page.
                DispAlign(page_is_fore);
            }
            else
            {
                // With alignment off, only a newly shown character is placed; the others keep
                // their positions.
                if (new_flag)
                    DispAlignOne(chara_data, page_is_fore, false, false);

            }
            //表示
            Color col = in_color;
            // Converts 0–255 opacity to alpha; for example 128 gives about 0.502.
            col.a = opacity / 255.0f;
            // A fore-page display draws on both pages so they agree after any later transition. A
            // back-page display only prepares the back page. set_sort_upper is true in both cases.
            if (page_is_fore)
            {
                images_rewrite(chara_data, true,new_flag,false,true,col);
                images_rewrite(chara_data, false, new_flag,false,true,col);
            }
            else
            {
                images_rewrite(chara_data, false, new_flag,false,true,col);

            }
            //画面遷移

            int backup_aligntime = aligntime_;
            aligntime_ = 0;
            if (trans_flag == true)
            {
                // A new character with no slide origin is placed on the back page right before the
                // cross-fade starts.
                if (new_flag && (from == ""))
                {
                    DispAlignOne(chara_data, false);
                }
                CharaTrans(transtime_);
            }
            else
            {
                // Without a transition, a new character is placed with for_backpage_align.
                // Otherwise the back page is realigned, except when the type is `no` or
                // `simultaneous`.
                if (new_flag)
                {
                    DispAlignOne(chara_data, false, true);
                }
                else
                {
                    if ((this.dispalign_type != DispAlignType.no) && this.dispalign_type != DispAlignType.simultaneous)
                    {
                        DispAlign(false, true);
                    }

                }
            }


            aligntime_ = backup_aligntime;
        }

        /// <summary>
        /// Ignored for unregistered or hidden characters.
        /// </summary>
        public void SetPinnedFlag(string name, bool pinned)
        {
            var chara_data = chara_datas.getCharData(name);
            if ((chara_data != null) && (chara_data.LayerID != -1))
            {
                chara_data.Pinned = pinned;
            }
        }

        /// <summary>
        /// Draws, or only moves, the character's parts on one page. Storage tokens map to parts in
        /// order, and a "-" or empty token hides that part. A non-null color replaces the stored
        /// CeilColor, but the alpha always comes from the stored Opacity.
        /// </summary>
        void images_rewrite(CharData chara_data,bool page_is_fore,bool first_flag,
            bool set_position_only = false,bool set_sort_upper=false,Color? color=null)
		{
            string[] tex = chara_data.Storage.Split(' ');

            int i = 0;

            // By default the pose is the first storage token. In position-only mode it is taken
            // from the body sprite that is actually shown, so the Y offset matches it; for example
            // "Hero_base(Clone)" becomes "base".
            string old_pose= chara_data.Storage.Split(' ')[0];
            //もしポーズを変更した時に，元の座標と崩れないように,額縁の幅を加算してやる
            if (set_position_only)
            {
                GameObject scene_root = GameObject.Find("NovelSceneRoot");
                NovelPageManager manager = scene_root.GetComponent<NovelPageManager>();

                GameObject page = null;
                if (page_is_fore)
                {
                    page=manager.GetForePage();
                }
                else
                {
                    page = manager.GetBackPage();
                }

                string chara_body = "CharaBody_" + chara_data.Name;
                var body_trans = page.transform.Find(chara_body);
                if (body_trans)
                {
                    old_pose = body_trans.GetComponent<Image>().sprite.name.
                        Replace(chara_data.Name + "_", "").Replace("(Clone)", "");
                }

             }


            // Per-pose vertical offset; if no data is found, the offset is 0.
            var yoffset_data = SingletonMonoBehaviour<CharaYOffsetDataManager>.Instance.FindData(chara_data.Name, old_pose);
            float original_offset_y = yoffset_data != null ? yoffset_data.yoffset : 0;

            // When use_initpos_y is set, the pose's default initial Y is swapped for the current
            // display Y. For example, yoffset 40, default 10 and DispPos.y 5 give 35.
            if ((yoffset_data != null)&&(yoffset_data.use_initpos_y))
            {
                //現在のところは，初期位置はYのみ。
                original_offset_y -= SingletonMonoBehaviour<CharaYOffsetDataManager>.Instance.FindData(chara_data.Name, old_pose).default_initpos_y;
                original_offset_y += chara_data.DispPos.Vector.y;
            }

            // Tokens beyond the fourth are ignored. Fewer than four tokens leave the remaining
            // parts untouched rather than hidden.
            foreach (var elem in tex)
			{
                if (i >= PARTS_NUM)
                {
                    break;
                }

				string part = "";
                

				switch (i)
				{
					case 1:
						part = "CharaFace";
						break;
					case 0:
						part = "CharaBody";
						break;
					default:
						part = "CharaParts" + i;
						break;
				}

				if ((elem != "-") && (elem != ""))
				{
					string fullname = chara_data.Name + "_" + elem;

                    // Y is negated for the page's coordinate space: the aligned Y and the pose
                    // offset are both subtracted.
                    Vector2 pos;
                    if (dispalign_type == DispAlignType.no && (first_flag == false))
                    {
                        pos = new Vector2(chara_data.DispPos.Vector.x, -chara_datas.getAlignedY(chara_data) - original_offset_y);
                    }
                    else
                    {
                        pos = new Vector2(chara_data.DispPos.Vector.x, -chara_datas.getAlignedY(chara_data) - original_offset_y);
                    }

                    //モーション
                    if (chara_data.MotionName != "")
                    {
                        // MotionName must be a key in motion_data_list, or the lookup throws. The
                        // motion Y is subtracted to follow the same negated-Y convention.
                        var mp = motion_data_list[chara_data.MotionName].GetPosition(chara_data.MotionTime);
                        pos.x += mp.x;
                        pos.y -= mp.y;
                    }

                    // A full draw loads the sprite for "Name_token". Position-only mode just moves
                    // the part that already exists.
                    if (!set_position_only)
                    {
                        NovelUtil.StillDispSub(fullname, chara_data.Name, page_is_fore ? "fore" : "back", part, true, pos, set_sort_upper, chara_data.Fliplr);

                    }
                    else
                    {
                        NovelUtil.StillSetposition(chara_data.Name, page_is_fore ? "fore" : "back", part, true, pos);
                    }

                    // Gamma is sent only when it differs from the identity (1,1,1); otherwise null
                    // is passed.
                    Vector3? gamma=null;
                    if (chara_data.Gamma != Vector3.one)
                    {
                        gamma = chara_data.Gamma;
                    }

                    if (color != null)
                    {
                        Color c = color.Value;
                        c.a = chara_data.Opacity / 255.0f;
                        NovelUtil.StillSetColor(chara_data.Name, page_is_fore ? "fore" : "back", part, true, c,gamma,false);
                    }
                    else
                    {
                        // A white color at full opacity sends null, so no tint is applied. Any
                        // other color or opacity sends CeilColor with the stored alpha.
                        if ((chara_data.CeilColor != Color.white) || chara_data.Opacity!=255)
                        {
                            Color c = chara_data.CeilColor;
                            c.a = chara_data.Opacity / 255.0f;
                            NovelUtil.StillSetColor(chara_data.Name, page_is_fore ? "fore" : "back", part, true, c,gamma,false);
                        }
                        else
                        {
                            NovelUtil.StillSetColor(chara_data.Name, page_is_fore ? "fore" : "back", part, true, null,gamma,false);

                        }

                    }


                }
                else
				{
					
						// A "-" or empty token hides this part on the chosen page.
						NovelUtil.StillHideSub(chara_data.Name, page_is_fore ? "fore" : "back", part);

				}

				i++;
			}
		}



		#region 中心寄せ(思いつき)
		/// <summary>
		/// Applies DispAlignOne to each character that getDispChars returns.
		/// </summary>
		public void DispAlign(bool page_is_fore,bool for_backpage_align=false,bool force_trans=false)
		{
            var chara_list = chara_datas.getDispChars();

            foreach (var chara in chara_list)
			{

                DispAlignOne(chara, page_is_fore, for_backpage_align,force_trans);
        	}
	    }

        /// <summary>
        /// On the back page it computes the aligned X and places or animates according to
        /// dispalign_type, then redraws. On the fore page it always animates from the current X to
        /// the aligned X and leaves drawing to Update.
        /// </summary>
        private void DispAlignOne(CharData chara,bool page_is_fore,
            bool for_backpage_align=false,bool force_trans = false,bool no_align_flag=false)
        {
            if (page_is_fore == false)
            {
                //現在posを取得して，移動時間と移動後座標を入れる。
                var target_pos = chara.LastposX.Vector;
                target_pos.x= chara_datas.getAlignedX(chara);

                //即移動
                if (dispalign_type == DispAlignType.no || no_align_flag)
                {
                    // The stored position is only overwritten when the current target is more than
                    // 0.01 away from the aligned X.
                    if (Mathf.Abs(chara.LastposX.TargetVector.x - target_pos.x) > 0.01f)
                    {
                        chara.LastposX.Vector = target_pos;
                    }
                    // A zero duration makes the display position follow the new X at once.
                    chara.OnChangeDispPos(0, alignaccel_);
                }
                else
                {
                    //中心寄せ
                    if (dispalign_type == DispAlignType.simultaneous)
                    {
                        var s = chara.LastposX.Vector.x;
                        var e = chara_datas.getAlignedX(chara);
                        // Queues two moves: one to the current X, then one to the aligned X, each
                        // aligntime_ seconds long.
                        chara.LastposX.RequestMove(s, 0, aligntime_ / 1000.0f, alignaccel_);
                        chara.LastposX.RequestMove(e, 0, aligntime_ / 1000.0f, alignaccel_);



                        chara.OnChangeDispPos(aligntime_ / 1000.0f, alignaccel_);
                    }

                    //バックのみの場合にしか呼ばれないので，前景についての変更は考慮しない
                }

                // Redraws the character on the back page. force_trans is passed on as
                // images_rewrite's first_flag.
                for (int i=0;i< PARTS_NUM;i++)
                {
                    images_rewrite(chara, page_is_fore, force_trans);
                }

            }
            else
            {
                //現在posを取得して，移動時間と移動後座標を入れる。
                var s =  chara.LastposX.Vector.x;
                // Fore-page path: it ignores dispalign_type and always queues an animated move to
                // the aligned X.
                var e = chara_datas.getAlignedX(chara); 

                chara.LastposX.RequestMove(s, 0, aligntime_ / 1000.0f, alignaccel_);
                chara.LastposX.RequestMove(e, 0, aligntime_ / 1000.0f, alignaccel_);

                chara.OnChangeDispPos(aligntime_ / 1000.0f, alignaccel_);
            }
        }


        #endregion

        /// <summary>
        /// キャラを消去する
        /// </summary>
       /// <param name="name_str"></param>									キャラ名
       /// <param name="page_is_fore"></param>								前景か背景か
		public void CharaErase(string name_str, bool page_is_fore)
        {
            // Takes space-separated names; unknown or hidden names are skipped. LayerID is cleared
            // before sortByPosOrder, so the remaining order and any realignment leave the erased
            // character out. One cross-fade runs at the end, even if nothing was erased.
            var names = name_str.Split(' ');
            foreach (var name in names)
            {
                var chara_data = chara_datas.getCharData(name);
                if (chara_data == null)
                {
                    continue;
                }

                if (chara_data.LayerID == -1)
                {
                    continue;
                }

                string chara_name = chara_data.Name;

                chara_data.LayerID = -1;
                chara_datas.sortByPosOrder();

                if (this.dispalign_type!=DispAlignType.no)
                {
                    DispAlign(page_is_fore);
                }

                for (int i = 0; i < PARTS_NUM; i++)
                {
                    string parts;
                    switch (i)
                    {
                        case 1:
                            parts = "CharaFace";
                            break;
                        case 0:
                            parts = "CharaBody";
                            break;
                        default:
                            parts = "CharaParts" + i;
                            break;

                    }
                    NovelUtil.StillHideSub(chara_name, page_is_fore ? "fore" : "back", parts);
                }

            }


            CharaTrans(transtime_);
            return;

        }

        /// <summary>
        /// Only slides displayed characters off-screen; LayerID is not cleared, so IsDisp stays
        /// true.
        /// </summary>
        public void CharaEraseMoveAll(string to)
        {
            var list = chara_datas.getDispChars();

            foreach (var elem in list)
            {
                CharaEraseMove(elem.Name, to);
            }
        }

        public void CharaEraseMove(string chara_name,string to)
        {
            var chara_data = chara_datas.getCharData(chara_name);
            if ((chara_data == null) || (chara_data.LayerID == -1))
            {
                return;
            }

            // The move starts from the current target offset and adds 800 horizontally or 600
            // vertically. An unknown `to` re-requests the same target over aligntime_.
            Vector2 move = chara_data.RelposOffsetTarget;

            switch (to)
            {
                case "left":
                    move.x -= 800;
                    break;
                case "right":
                    move.x += 800;
                    break;
                case "top":
                    move.y -= 600;
                    break;
                case "bottom":
                    move.y += 600;
                    break;

            }

            chara_data.SetRelPosOffset(move.x, move.y, aligntime_ / 1000.0f, alignaccel_, motion_data_list);

        }


        /// <summary>
        /// An empty list returns without a transition. Unlike CharaErase, this does not re-sort or
        /// realign.
        /// </summary>
        public void CharaEraseAll(bool page_is_fore)
        {
            var chara_list = chara_datas.getDispChars();
            if (chara_list.Count == 0)
            {
                return;
            }

            foreach (var chara_data in chara_list)
            {
                // A character already at -1 ends the whole method: the remaining characters and
                // the cross-fade are skipped.
                if (chara_data.LayerID == -1)
                {
                    return;
                }

                string chara_name = chara_data.Name;

                chara_data.LayerID = -1;

                for (int i = 0; i < PARTS_NUM; i++)
                {
                    string parts;
                    switch (i)
                    {
                        case 1:
                            parts = "CharaFace";
                            break;
                        case 0:
                            parts = "CharaBody";
                            break;
                        default:
                            parts = "CharaParts" + i;
                            break;

                    }
                    NovelUtil.StillHideSub(chara_name, page_is_fore ? "fore" : "back", parts);
                }

            }


            CharaTrans(transtime_);

        }

        /// <summary>
        /// True only for a registered character that currently holds a layer.
        /// </summary>
        public bool IsDisp(string name)
        {
            var chara_data = chara_datas.getCharData(name);

            
            if ((chara_data == null) || (chara_data.LayerID == -1))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// キャラ登録部
        /// </summary>
        /// <param name="name"></param>										キャラ名
        /// <param name="initpos"></param>									初期位置
        /// <param name="coordinate"></param>							    画像の二点座標
        /// <param name="pose"></param>										ポーズ名
        /// <param name="eternal"></param>									永続するかどうか
        public void char_reg(string name,  Vector2 initpos, Vector4 coordinate,
			string pose = "base", bool eternal = false)
		{
				// A pose that already exists is updated in place. CharaDisp reads
				// pose_data["base"], so that pose needs to exist before the character is shown.
				chara_datas.addChar(name, eternal);
				var data = chara_datas.getCharData(name);
				if (!data.pose_data.ContainsKey(pose))
				{
					data.pose_data.Add(pose, new CharData.PoseData());
				}
				var pose_data = data.pose_data[pose];
				pose_data.Coordinate = coordinate;
				pose_data.InitPos = initpos;

			

		}
		#region シリアライズ系
		/// <summary>
		/// The same call both writes and reads through ref, so dispalign_type goes through an int
		/// and back. The order (character data, then alignment type) must stay the same for saved
		/// data to load.
		/// </summary>
		internal void Serialize(BinarySerializer serializer)
		{
            chara_datas.Serialize(serializer);

            int dispalign_type_temp = (int)dispalign_type;

            serializer.Serialize(ref dispalign_type_temp);

            dispalign_type = (DispAlignType)dispalign_type_temp;
           
        }

		#endregion

        public void char_set_pose(string name,  Vector2 initpos, Vector4 coordinate,
			string pose = "base", bool eternal = false)
		{
		}

        internal void AddMotionData(string name, string locatex, string locatey, int loop, int loopx, int loopy)
        {
            // The definition is built and initialised even when the name exists; in that case it
            // is discarded and the first registration remains.
            LayerMotionData mdata = new LayerMotionData();

            mdata.Init(name, locatex, locatey, loop,loopx,loopy);
            if (!motion_data_list.ContainsKey(name))
            {
                motion_data_list.Add(name, mdata);
            }
        }

        internal void PlayMotion(string name, string motion,string page,bool wait)
        {
            var chara_data = chara_datas.getCharData(name);

            // Hidden or unregistered characters are ignored. Timings are passed in seconds.
            if ((chara_data == null) || (chara_data.LayerID == -1))
            {
                return;
            }

            chara_data.startMotion(motion, motion_data_list,aligntime_/1000.0f,alignaccel_);
        }

        internal void StopMotion(string name,string page)
        {

            var chara_data = chara_datas.getCharData(name);

            if ((chara_data == null) || (chara_data.LayerID == -1))
            {
                return;
            }

            // Clearing the name stops images_rewrite from adding the motion offset right away.
            // StopMotionAll instead calls CharData.StopMotion with lastpos.
            chara_data.MotionName = "";
        }

        internal void StopMotionAll(string page,bool lastpos)
        {
            foreach (var item in chara_datas.getCharaList())
            {
                if (item.Value.LayerID != -1)
                {
                    item.Value.StopMotion(lastpos, motion_data_list, aligntime_ / 1000.0f,alignaccel_);
                }
            }
        }

        public void SetRelPos(string name, int time,int relx)
        {
            //アライメント移動のモーションを変更

            if (name == "")
            {
                foreach (var item in chara_datas.getCharaList())
                {
                    if (item.Value.LayerID != -1)
                    {
                        SetRelPos(item.Value.Name, time,relx);
                    }
                }
                return;

            }

            var chara_data = chara_datas.getCharData(name);

            if ((chara_data == null) || (chara_data.LayerID == -1))
            {
                return;
            }

            // The move time is converted from milliseconds to seconds; the alignment change itself
            // is done in CharLayers.AlignAnimation.
            chara_datas.AlignAnimation(chara_data, relx, time / 1000.0f,alignaccel_, motion_data_list);

        }

        public bool IsMovingAlign(string name)
        {
            // An empty name asks whether any displayed character is still moving; every character
            // is checked, with no early exit.
            if (name == "")
            {
                bool ret = false;

                foreach (var item in chara_datas.getCharaList())
                {
                    if (item.Value.LayerID != -1)
                    {
                        if (IsMovingAlign(item.Value.Name) == true)
                        {
                            ret = true;
                        }
                    }
                }
                return ret;
            }


            var chara_data = chara_datas.getCharData(name);

            if ((chara_data == null) || (chara_data.LayerID == -1))
            {
                return false;
            }

            return chara_data.IsMoving();
        }

        public bool IsMovingAnimation(string name)
        {
            // No empty-name case here: "" is looked up as an ordinary name and normally yields
            // false.
            var chara_data = chara_datas.getCharData(name);

            if ((chara_data == null) || (chara_data.LayerID == -1))
            {
                return false;
            }

            return chara_data.IsMovingAnimation();
        }


        internal void PopUp(string name)
        {
            var chara_data = chara_datas.getCharData(name);
            if (chara_data == null)
            {
                return;
            }

            // Redraws the character on the back page tinted white; the alpha still comes from the
            // stored Opacity.
            images_rewrite(chara_data, false, false,false,false, Color.white);
        }


        internal void PopUpAll()
        {
            foreach (var item in chara_datas.getCharaList())
            {
                if (item.Value.LayerID != -1)
                {
                    images_rewrite(item.Value, false, false,false,false, Color.white);
                }
            }
        }


        internal void PopDown(string name)
        {
            var chara_data = chara_datas.getCharData(name);
            if (chara_data == null)
            {
                return;
            }

            // Same back-page redraw as PopUp, but multiplied by the grey popdowncolor.
            images_rewrite(chara_data, false, false, false, false,popdowncolor);
        }


        internal void PopDownAll()
        {
            foreach (var item in chara_datas.getCharaList())
            {
                if (item.Value.LayerID != -1)
                {
                    // Only characters holding a layer are dimmed; hidden ones are skipped.
                    images_rewrite(item.Value, false, false,false,false,popdowncolor);
                }
            }
        }
    }
}
