/*
 * Drives an art gallery screen: a row of page tabs, each page showing up to 12 thumbnail slots
 * filled from ArtGalleryDataManager, plus a full-screen viewer for the chosen entry. Awake and
 * Start wire the page tab, find the data manager, lay out the tabs and fill the first page. Update
 * and OnClick then turn Cancel, L1/R1 and clicks into coroutines started through
 * StartMenuCoroutine. ChangePageCoroutine plays the page-turn animations around RefreshTexture,
 * which maps the shared page_index_ to a tab group and a page inside it. DispImageCoroutine steps
 * through an entry's files, handing each to an image or movie sub-coroutine that reports the
 * user's choice back through next_move_.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using MyApplication;
using MyApplication.Label;
using TMPro;
using System.IO;

namespace MyApplication
{
	/// <summary>
	/// The gallery menu component; it relies on scene objects found by name (PageTab, saveslot00 to
	/// saveslot11, MainImage, MainImage2, ButtonCaptionRoot, ButtonCaptionImage) and on child
	/// objects under its own transform.
	/// </summary>
	public class ArtGalleryMenu : ButtonGroup
	{
		/// <summary>
		/// Becomes true only in ExitMenuCoroutine, once the fade to black has finished and just
		/// before the ExtraMenu scene is loaded.
		/// </summary>
		bool is_finished = false;
		public bool IsFinished
		{
			get
			{
				return is_finished;
			}
		}

		/// <summary>
		/// Current page across all tab groups, kept between min_page_index and max_page_index by
		/// the page-turn code; RefreshTexture and DispImageCoroutine both derive the group and the
		/// page within it from this value.
		/// </summary>
		int page_index_ = 0;

		/// <summary>
		/// Result of one viewer session, written by DispImageCoroutineSub or DispMovieCoroutineSub
		/// when they exit their input loop and read by DispImageCoroutine to decide what to show
		/// next.
		/// </summary>
		enum NEXT_MOVE
		{
			ANOTHER_PAGE,
			NEXT_IMAGE,
			PREV_IMAGE,
			CLOSE,
		}

		NEXT_MOVE next_move_ = NEXT_MOVE.CLOSE;

		/// <summary>
		/// Number of thumbnail slots on one page, matching the objects saveslot00 to saveslot11;
		/// also the stride used to turn a page number into an index into a group's data list.
		/// </summary>
		const int PAGE_IMAGE_NUM = 12;
		/// <summary>
		/// Number of page tabs walked in SetPlatformSetting; it equals the 4 + 2 + 2 + 3 pages
		/// listed in s_page_num_data.
		/// </summary>
		const int MAX_PAGE_NUM = 11;
		/// <summary>
		/// Highest reachable page; L1 on min_page_index wraps here and R1 here wraps back to
		/// min_page_index.
		/// </summary>
		int max_page_index = 10;
		int min_page_index = 0;

		TweenDispControl button_caption_root = null;
		ArtGalleryDataManager data_manager = null;

		/// <summary>
		/// Page count per tab group. RefreshTexture and DispImageCoroutine add these counts in
		/// group order to find which group a global page belongs to, so every group id below NUM
		/// needs an entry here.
		/// </summary>
		private static readonly Dictionary<ArtGalleryDataManager.TabGroupID, int> s_page_num_data = new Dictionary<ArtGalleryDataManager.TabGroupID, int>()
		{
			{ArtGalleryDataManager.TabGroupID.HONPEN, 4},
			{ArtGalleryDataManager.TabGroupID.ANOTHER, 2},
			{ArtGalleryDataManager.TabGroupID.REIN, 2},
			{ArtGalleryDataManager.TabGroupID.ILLUSTRATIONS, 3},
		};

		/// <summary>
		/// Runs before Start, so data_manager is already set when Start calls RefreshTexture.
		/// </summary>
		public void Awake()
        {
			//上ボタンの接続
			UnityEngine.GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetOnChangedCallback((int index) =>
			{
				// Tab changes pass no direction flags, so ChangePageCoroutine picks the turn
				// direction by comparing the old and new page index.
				StartMenuCoroutine(ChangePageCoroutine(index));
			});

			data_manager = UnityEngine.GameObject.Find("ArtGalleryDataManager").GetComponent<ArtGalleryDataManager>();
		}

		public override void Start()
		{
			base.Start();

			// The cancel caption's button is kept so PageTab's up navigation can point at it
			// below.
			GameObject cancel_button = transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.CANCEL, SystemMessageDataManager.GetMessage(SystemMessage.CAPTION_BACK), 0f);

			SingletonMonoBehaviour<LanguageDataManager>.Instance.SwapLangTexture(transform.Find("SaveModeBG/Image"));

			button_caption_root = GameObject.Find("ButtonCaptionRoot").GetComponent<TweenDispControl>();

			//下への接続を設定
            var nav = UnityEngine.GameObject.Find("PageTab").GetComponent<MenuItemTab>().navigation;
            // Navigation is a struct, so it is copied, changed and written back to the tab for the
            // change to take effect.
            nav.selectOnUp = cancel_button.GetComponentInChildren<MyButton>();
            UnityEngine.GameObject.Find("PageTab").GetComponent<MenuItemTab>().navigation = nav;

			// Must run before RefreshTexture because it resets page_index_ to min_page_index.
			SetPlatformSetting();

			//カーソルを表示
			SelectFirstItem(true);

			//サムネの表示を実施
			RefreshTexture();

			Activate();

			StartCoroutine(InitCoroutine());
		}

		/// <summary>
		/// Resets to the first allowed page, marks every tab outside min_page_index..max_page_index
		/// as inactive, and moves the tab cursor to the current page; with the default range 0..10
		/// no tab is deactivated.
		/// </summary>
		private void SetPlatformSetting()
		{
			var page_tab = GameObject.Find("PageTab").GetComponent<MenuItemTab>();

			{
				//初期値を設定
				page_index_ = min_page_index;

				//ページタブの設定
				for(int i = 0; i < MAX_PAGE_NUM; i++)
				{
					if(i < min_page_index || max_page_index < i)
					{
						page_tab.SetDeactiveIndex(i, true);
					}
				}

				page_tab.SetSelectIndex(page_index_);
			}
		}

		/// <summary>
		/// Shifts an object sideways by offset in its local space, leaving y and z unchanged.
		/// </summary>
		void SetOffset(GameObject obj, float offset)
		{
			var position = obj.transform.localPosition;
			position = new Vector3(position.x + offset, position.y, position.z);
			obj.transform.localPosition = position;
		}

		//初期化処理
		private IEnumerator InitCoroutine()
		{
			// Waits one frame before touching the video player and the fade.
			yield return null;

			var video_player = transform.Find("VideoPlayerSub").GetComponent<VideoPlayerControl>();
			// The looping background movie is skipped in low resolution mode; otherwise the
			// coroutine waits until the player reports it is shown before lifting the fade.
			if(!SingletonMonoBehaviour<UserData>.Instance.GetIsLowResolutionMode())
			{
				video_player.PlayMovie("MOV_config_effect.mp4", loop_flag : true, fade_duration : 0f, disp_alpha : 1f, auto_hide : true);
				while(!video_player.IsDisp())
				{
					yield return null;
				}
			}

			// Records that the gallery has been entered, then fades the screen in from the fade
			// state left by the previous scene.
			SingletonMonoBehaviour<UserData>.Instance.SetNovelFlag("sf.enterArtGallery", 1);
			SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(fadetime : 0.5f);
			yield return null;
		}

		//毎フレーム呼ばれる
		public override void Update()
		{
			base.Update();
			// Input is ignored while the group is inactive.
			if(!IsActive())return;

			//キャンセルでバック処理が走る。
			if(MyInput.GetButtonDown(MyInput.Label.Cancel))
			{
				StartMenuCoroutine(ExitMenuCoroutine());
				return;
			}
			else if(MyInput.GetButtonDown(MyInput.Label.L1))
			{
				//LRボタンでページめくり
				if(page_index_ > min_page_index)
				{
					// L1 turns back one page; on the first page it wraps to max_page_index. Both
					// branches pass true, true so the MoveRight/InFromLeft animations play even
					// when wrapping to a higher page.
					SoundManager.Instance.PlaySE(SE.BUTTON);

					//カーソルを移動させた上でIndexを直に呼び出す。
					GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ - 1);

					//めくらせる
					StartMenuCoroutine(ChangePageCoroutine(page_index_ - 1, true, true));
				}
				else
				{
					SoundManager.Instance.PlaySE(SE.BUTTON);

					//カーソルを移動させた上でIndexを直に呼び出す。
					GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(max_page_index);

					//めくらせる
					StartMenuCoroutine(ChangePageCoroutine(max_page_index, true, true));
				}
			}
			else if(MyInput.GetButtonDown(MyInput.Label.R1))
			{
				//LRボタンでページめくり
				if(page_index_ < max_page_index)
				{
					// R1 turns forward one page; on the last page it wraps to min_page_index.
					// Passing true with the default false forces the MoveLeft/InFromRight
					// animations, so a wrap from page 10 to 0 still looks like a forward turn.
					SoundManager.Instance.PlaySE(SE.BUTTON);

					//カーソルを移動させた上でIndexを直に呼び出す。
					GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ + 1);

					//めくらせる
					StartMenuCoroutine(ChangePageCoroutine(page_index_ + 1, true));
				}
				else
				{
					SoundManager.Instance.PlaySE(SE.BUTTON);

					//カーソルを移動させた上でIndexを直に呼び出す。
					GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(min_page_index);

					//めくらせる
					StartMenuCoroutine(ChangePageCoroutine(min_page_index, true));
				}
			}
		}

        /// <summary>
        /// Dispatches clicks by object name: Title exits, a child of a saveslotNN object opens that
        /// slot, PageTab jumps to a page, and LButton/RButton repeat the L1/R1 page turns from
        /// Update.
        /// </summary>
        public override void OnClick(SelectableInterface button)
		{
			GameObject obj = button.GetObject();

			if(obj.name == "Title")
			{
				// 操作対象のコルーチンを管理するメニューグループに問い合わせて発火する
				StartMenuCoroutine(ExitMenuCoroutine());
			}
			else if(obj.transform.parent.name.IndexOf("saveslot") != -1)
			{
				// The slot number is parsed from the parent name, so saveslot07 gives slot 7; the
				// name must be saveslot followed only by digits or int.Parse throws.
				int slot_index = int.Parse(obj.transform.parent.name.Replace("saveslot", ""));

				StartMenuCoroutine(DispImageCoroutine(slot_index));
			}
			else if(obj.name.IndexOf("PageTab") != -1)
			{
				// The tab's value is cast to an int page index and the direction is left to
				// ChangePageCoroutine.
				var index = (int)(obj.GetComponent<MenuItemTab>().GetValue());
				StartMenuCoroutine(ChangePageCoroutine(index));
			}
			else if(obj.name.IndexOf("LButton") != -1)
			{
				//LRボタンでページめくり
				if(page_index_ > min_page_index)
				{
					SoundManager.Instance.PlaySE(SE.BUTTON);

					//カーソルを移動させた上でIndexを直に呼び出す。
					GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ - 1);

					//めくらせる
					StartMenuCoroutine(ChangePageCoroutine(page_index_ - 1, true, true));
				}
				else
				{
					SoundManager.Instance.PlaySE(SE.BUTTON);

					//カーソルを移動させた上でIndexを直に呼び出す。
					GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(max_page_index);

					//めくらせる
					StartMenuCoroutine(ChangePageCoroutine(max_page_index, true, true));
				}
			}
			else if(obj.name.IndexOf("RButton") != -1)
			{
				//LRボタンでページめくり
				if(page_index_ < max_page_index)
				{
					SoundManager.Instance.PlaySE(SE.BUTTON);

					//カーソルを移動させた上でIndexを直に呼び出す。
					GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ + 1);

					//めくらせる
					StartMenuCoroutine(ChangePageCoroutine(page_index_ + 1, true));
				}
				else
				{
					SoundManager.Instance.PlaySE(SE.BUTTON);

					//カーソルを移動させた上でIndexを直に呼び出す。
					GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(min_page_index);

					//めくらせる
					StartMenuCoroutine(ChangePageCoroutine(min_page_index, true));
				}
			}
		}

		//メニュー終了
		private IEnumerator ExitMenuCoroutine()
		{
			{
				// Fades to black and waits until FadeManager reports the change is over before
				// marking the menu finished.
				SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, fadetime : 0.5f);

				//フェードが終わるまで待機
				while(SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
				{
					yield return null;
				}

				is_finished = true;

				// Realtime wait, so it still elapses if time scale is zero.
				yield return new WaitForSecondsRealtime(0.2f);

				TransitionManager.LoadScene("ExtraMenu");
				yield return null;
			}
		}

		//ページをめくらせるコルーチン
		private IEnumerator ChangePageCoroutine(int page_index, bool use_move_right_param = false, bool is_move_right_param = false)
		{
			// Swaps the page contents between an outgoing and an incoming animation. page_index_
			// is set before RefreshTexture runs so the new page is drawn mid-turn. Example without
			// flags: moving from page 3 to page 1 gives 3 > 1, so is_move_right is true and
			// MoveRight then InFromLeft play.
			Animator anime = GetComponent<Animator>();

			//ページめくり方向を判定
			bool is_move_right 
				= use_move_right_param ? is_move_right_param : page_index_ > page_index;

			//次にDispImagesに表示させるページ番号を代入
			page_index_ = page_index;

			//めくられる前の絵をめくるアニメ
			if(is_move_right)
			{
				anime.Play("MoveRight");
			}
			else
			{
				anime.Play("MoveLeft");
			}
			// Gives the outgoing animation half a second before the thumbnails are replaced.
			yield return new WaitForSecondsRealtime(0.5f);

			//めくり切るまでWait
			while(GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime == GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length)
			{
				yield return null;
			}

			//テクスチャを更新
			RefreshTexture();

			//めくられる後の絵をめくられるアニメ
			if(is_move_right)
			{
				anime.Play("InFromLeft");
			}
			else
			{
				anime.Play("InFromRight");
			}
			// Half a second for the incoming animation, then one more frame.
			yield return new WaitForSecondsRealtime(0.5f);
            yield return null;

			//めくり切るまで待つ
			while(GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime == GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length)
			{
				yield return null;
			}

			yield return null;
		}

		//テクスチャを貼り付け
		private void RefreshTexture()
		{
			//CGギャラリーページから、今どの分類のCGギャラリーを見ているかを判定
			int sum = 0;
			// Page inside the found group; it is updated before sum grows, so it ends as
			// page_index_ minus the pages of all earlier groups.
			int begin_page_num = 0;
			ArtGalleryDataManager.TabGroupID tab_id = ArtGalleryDataManager.TabGroupID.NUM;
			// Finds the group holding page_index_ by running sums. With counts 4, 2, 2, 3 for
			// groups 0 to 3 and page_index_ 5: group 0 gives sum 4 and 5 < 4 fails; group 1 sets
			// begin_page_num 5 - 4 = 1 and sum 6, and 5 < 6 picks it.
			for(int i = 0; i < (int)ArtGalleryDataManager.TabGroupID.NUM; i++)
			{
				begin_page_num = page_index_ - sum;
				sum += s_page_num_data[(ArtGalleryDataManager.TabGroupID)i];
				if(page_index_ < sum)
				{
					tab_id = (ArtGalleryDataManager.TabGroupID)i;
					break;
				}
			}

			// A page beyond the total of all groups finds no group, and the slots keep what they
			// showed before.
			if(tab_id == ArtGalleryDataManager.TabGroupID.NUM)
			{
				return;
			}

			List<ArtGalleryDataManager.ArtGalleryData> data_list = data_manager.GetDataArray(tab_id);
			// First data index on this page; page 1 of a group starts at 1 * 12 = 12.
			int data_start_index = begin_page_num * PAGE_IMAGE_NUM;

			// Each of the 12 slots is either hidden (no data at this index) or shown with its
			// thumbnail or the NoData image.
			for(int i = 0; i < PAGE_IMAGE_NUM; i++)
			{
				//表示ボタン作る
				GameObject.Find("saveslot"+ i.ToString("00")).GetComponent<CanvasGroup>().blocksRaycasts = true;

				//ボタンを作る前提データが無かったらここで中止
				if(data_list.Count <= i + data_start_index)
				{
					//ボタンをOffにする
					GameObject.Find("saveslot"+ i.ToString("00")).transform.Find("Shine").GetComponent<MyButton>().SetUnselectableFlag(true);

					//色々消す
					foreach(Image image in GameObject.Find("saveslot"+ i.ToString("00")).GetComponentsInChildren<Image>())
					{
						// Color is a struct, so alpha is changed on a copy that is assigned back.
						Color col = image.color;
						col.a = 0;
						image.color = col;
					}

					//処理的には中止
					continue;
				}
				else
				{
					//ボタンをOffにしない
					GameObject.Find("saveslot"+ i.ToString("00")).transform.Find("Shine").GetComponent<MyButton>().SetUnselectableFlag(false);

					//色々出す
					foreach(Image image in GameObject.Find("saveslot"+ i.ToString("00")).GetComponentsInChildren<Image>())
					{
						// Restores full alpha on every Image under the slot, undoing a
						// transparency left by an earlier page.
						Color col = image.color;
						col.a = 1;
						image.color = col;
					}
				}


				//サムネを判定
				string thumb_name = data_list[i + data_start_index].thumb_name;

				//Thumbが指定されているならば画像を読み込み
				Sprite texture_data = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetSpriteData("ui_images", thumb_name);
				// A thumbnail missing from the ui_images bundle shows the NoData image instead; in
				// both cases the New marker is turned off.
				if(texture_data == null)
				{
					//Spriteが所定の場所に無い
					GameObject.Find("saveslot"+ i.ToString("00")).transform.Find("Image").GetComponent<Image>().enabled = false;
					GameObject.Find("saveslot"+ i.ToString("00")).transform.Find("NoData").GetComponent<Image>().enabled = true;
					GameObject.Find("saveslot" + i.ToString("00")).transform.Find("New").GetComponent<Image>().enabled = false;
				}
				else
				{
					//Spriteが所定の場所にある
					GameObject.Find("saveslot"+ i.ToString("00")).transform.Find("Image").GetComponent<Image>().enabled = true;
					GameObject.Find("saveslot"+ i.ToString("00")).transform.Find("NoData").GetComponent<Image>().enabled = false;
					GameObject.Find("saveslot"+ i.ToString("00")).transform.Find("Image").GetComponent<Image>().sprite = texture_data;
					GameObject.Find("saveslot" + i.ToString("00")).transform.Find("New").GetComponent<Image>().enabled = false;
				}
			}
		}

		//キャプションの文字を切り替える
		private void SetCaptionDisp(bool is_disp)
		{
			// Shows or hides the whole caption bar through its tween control.
			if(is_disp)
			{
				button_caption_root.disp();
			}
			else
			{
				button_caption_root.hide();
			}
		}

		/// <summary>
		/// Rebuilds the viewer's button captions: cleared first, then the optional multi-page and
		/// scroll captions, then the fixed hide, previous, next and back captions in that order.
		/// </summary>
		private void SetCaption(bool is_multi_disp, bool need_scroll)
		{
			//文字を消してから貼本
			GameObject.Find("ButtonCaptionImage").GetComponent<ButtonCaptionUI>().Clear();

			//マルチページ用キャプションが必要ならば出す
			if(is_multi_disp)
			{
				GameObject.Find("ButtonCaptionImage").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.DECIDE, SystemMessageDataManager.GetMessage(SystemMessage.CAPTION_ART_ANOTHER), 0f);
			}

			//スクロール用キャプションが必要ならば出す
			if(need_scroll)
			{
				GameObject.Find("ButtonCaptionImage").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.JOYSTICK_L, SystemMessageDataManager.GetMessage(SystemMessage.CAPTION_ART_SCROLL), 0f);
			}

			//基本
			GameObject.Find("ButtonCaptionImage").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.TRIANGLE, SystemMessageDataManager.GetMessage(SystemMessage.CAPTION_ART_HIDE), 0f);
			GameObject.Find("ButtonCaptionImage").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.L, SystemMessageDataManager.GetMessage(SystemMessage.CAPTION_ART_PREV), 0f);
			GameObject.Find("ButtonCaptionImage").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.R, SystemMessageDataManager.GetMessage(SystemMessage.CAPTION_ART_NEXT), 0f);
			GameObject.Find("ButtonCaptionImage").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.CANCEL, SystemMessageDataManager.GetMessage(SystemMessage.CAPTION_BACK), 0f);
		}

		//テクスチャを読み込める形式に変換
		private Texture2D CreateTexture(string path)
		{
			// Returns null when the file is missing; otherwise all bytes are read into memory at
			// once.
			byte[] read_bytes;
			if(!System.IO.File.Exists(path)) return null;

			//既存コード
			BinaryReader bin = new System.IO.BinaryReader(new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read));
			read_bytes = bin.ReadBytes((int)bin.BaseStream.Length);
			bin.Close();

			// The 480x270 size is only a starting size; Texture2D.LoadImage resizes the texture to
			// the decoded image.
			Texture2D load_texture = new Texture2D(480, 270);
			load_texture.LoadImage(read_bytes);

			return load_texture;
		}


		//指定した画像のインデックスを取得
		private int GetSaveDataIndex(int slot_index)
		{
			// Global index of a slot across pages, for example page 2, slot 3 gives 2 * 12 + 3 =
			// 27.
			return page_index_ * PAGE_IMAGE_NUM + slot_index; 
		}

		//指定したスロット番号の画像を参照
		private IEnumerator DispImageCoroutine(int slot_index)
		{
			//CGギャラリーページから、今どの分類のCGギャラリーを見ているかを判定
			int sum = 0;
			// Same group lookup as in RefreshTexture, so slot_index plus data_start_index
			// addresses the entry whose thumbnail was clicked.
			int begin_page_num = 0;
			ArtGalleryDataManager.TabGroupID tab_id = ArtGalleryDataManager.TabGroupID.NUM;
			for(int i = 0; i < (int)ArtGalleryDataManager.TabGroupID.NUM; i++)
			{
				begin_page_num = page_index_ - sum;

				sum += s_page_num_data[(ArtGalleryDataManager.TabGroupID)i];
				if(page_index_ < sum)
				{
					tab_id = (ArtGalleryDataManager.TabGroupID)i;
					break;
				}
			}

			List<ArtGalleryDataManager.ArtGalleryData> data_array = data_manager.GetDataArray(tab_id);
			int data_start_index = begin_page_num * PAGE_IMAGE_NUM;

			// Shows one file of this entry at a time; index walks image_file_name, skipping empty
			// names and wrapping to 0, and the loop ends only when a sub-coroutine sets next_move_
			// to CLOSE.
			ArtGalleryDataManager.ArtGalleryData data = data_array[slot_index + data_start_index];
			int index = 0;
			while(true)
			{
				// An entry counts as multi-page when its second file name is not empty, so
				// image_file_name needs at least two elements.
				bool is_multi_page = data.image_file_name[1] != "";

				//ループするための処理
				if(index == data.image_file_name.Length)
				{
					index = 0;
				}

				//画像が割り当てられていない場所は飛ばす
				if(data.image_file_name[index] == "")
				{
					index += 1;
				}
				else
				{
					//img・movの切り替え
					if(data.image_file_name[index].IndexOf(".mp4") == -1)
					{
						string dir_name = data.GetDirName();
						// Yielding the nested coroutine makes this loop wait until the viewer's
						// input loop ends and next_move_ is set.
						yield return DispImageCoroutineSub(data.image_file_name[index], dir_name, is_multi_page);
					}
					else
					{
						yield return DispMovieCoroutineSub(data.image_file_name[index]);
					}

					//ここでnext_moveに応じた処理をする
					if(next_move_ == NEXT_MOVE.CLOSE)
					{
						//ギャラリーを閉じる時
						break;
					}
					else if(next_move_ == NEXT_MOVE.ANOTHER_PAGE)
					{
						//別の絵に移行
						index += 1;
					}
					//それ以外の場合はボタンからのcaseで分岐
					else
					{
						// NEXT_IMAGE and PREV_IMAGE move to another slot on the same page and
						// restart at the entry's first file.
						switch(next_move_)
						{
							case NEXT_MOVE.NEXT_IMAGE:
								//次の画像に移行
								do{
									// Steps forward and wraps at 12 until the slot has data. With
									// 17 items and data_start_index 12, slot 4 goes through 5 to
									// 11 (17 <= 17 and up all hold), wraps to 0 and stops there
									// since 17 <= 12 is false.
									slot_index += 1;
									if(slot_index >= PAGE_IMAGE_NUM)
									{
										slot_index = 0;
									}
								}while(data_array.Count <= slot_index + data_start_index);//ここは要素数が存在する所に
								data = data_array[slot_index + data_start_index];
								index = 0;
								break;

							case NEXT_MOVE.PREV_IMAGE:
								//前の画像に移行
								do{
									// Steps back; below 0 it jumps to the last filled slot on the
									// page, capped at 11. With 17 items and start 12 this is
									// Mathf.Min(11, 17 - 12 - 1) = 4.
									slot_index -= 1;
									if(slot_index < 0)
									{
										slot_index = Mathf.Min(MAX_PAGE_NUM,data_array.Count - data_start_index-1);
									}
								}while(data_array.Count <= slot_index + data_start_index);//ここは要素数が存在する所に
								data = data_array[slot_index + data_start_index];
								index = 0;
								break;
						}

						// One frame passes before the next file is shown, so the L1/R1 press that
						// ended the viewer is not read again as a new press.
						yield return null;
					}
				}
			}

			// After closing, the main image and the captions are hidden and the gallery waits one
			// realtime second.
			GameObject.Find("MainImage").GetComponent<TweenDispControl>().hide();
			SetCaptionDisp(false);

			yield return new WaitForSecondsRealtime(1f);

			yield return null;
		}

		//画像を参照するサブコルーチン
		private IEnumerator DispImageCoroutineSub(string image_file_name, string dir_name, bool is_multi)
		{
			// The sprite is looked up in bgimage first and in ui_images if that fails.
			Sprite sprite_image = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetSpriteData("bgimage", image_file_name);

			//CGフォルダ以外も存在しうるので、ロード対象を分ける。
			if(!sprite_image)
					sprite_image = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetSpriteData("ui_images", image_file_name);

			// MainImage2 is laid out like MainImage and shown first, so the new picture can cover
			// the screen while MainImage is set up underneath it.
			GameObject image_tween_object = GameObject.Find("MainImage2");
			var image_anim = image_tween_object.GetComponent<TweenDispControl>();

			//RectTransformではX, Y, Zの設定ができず、sizeDeltaで設定する必要がある。
			var rect = image_tween_object.GetComponent<RectTransform>().sizeDelta;

			//アスペクト比で上下左右に振り分け
			bool is_vertical_scroll = sprite_image.rect.height / sprite_image.rect.width > 9f / 16f;

			//縦を基準に拡大率を算出
			rect.x = 1920f;
			// For a 1000x1000 sprite: 1000 / 1000 = 1 > 0.5625, so the size is 1920x1920 and the
			// scroll range is -420 to 420.
			rect.y = 1920f * (sprite_image.rect.height / sprite_image.rect.width);

			//switch用
			float min_scroll_value = -(rect.y - 1080) / 2;
			float max_scroll_value = (rect.y - 1080) / 2;

			//RectTransfomは中央表示なので片方方向にしかスクロールしたくない場合の処理
			if(!is_vertical_scroll)
			{
				//横画像の場合横で16:9と同じ大きさになるように拡大率を算出
				rect.x = 1080f * (sprite_image.rect.width / sprite_image.rect.height);
				// For a 3000x1000 sprite: the size is 3240x1080 and the scroll range is -660 to
				// 660, applied to x with its sign flipped.
				rect.y = 1080f;

				//switch用
				min_scroll_value = -(rect.x - 1920) / 2;
				max_scroll_value = (rect.x - 1920) / 2;
			}

			//スクロールできる場合はスクロール用キャプションを追加する
			bool is_scrollable = min_scroll_value > 1f || max_scroll_value > 1f;

			//キャプションをギャラリー用に変更
			SetCaption(is_multi, is_scrollable);
			SetCaptionDisp(true);

			//サイズを変更
			image_tween_object.GetComponent<RectTransform>().sizeDelta = rect;

			//上下左右の表示位置を初期化
			if(is_vertical_scroll)
			{
				image_tween_object.GetComponent<RectTransform>().SetLocalPositionX(0);
				// Both axes start at max_scroll_value; a vertical image is placed at y = max and a
				// horizontal one at x = -max.
				image_tween_object.GetComponent<RectTransform>().SetLocalPositionY(max_scroll_value);
			}
			else
			{
				image_tween_object.GetComponent<RectTransform>().SetLocalPositionX(-max_scroll_value);
				image_tween_object.GetComponent<RectTransform>().SetLocalPositionY(0);
			}

			image_anim.GetComponent<Image>().sprite = sprite_image;

			//フェードインを作成
			if(!SingletonMonoBehaviour<FadeManager>.Instance.IsFadeInState())
			{
				image_anim.disp();
				yield return new WaitForSecondsRealtime(1f);
			}
			else
			{
				image_anim.disp();
				image_anim.change_immediate();

				//フェードアウトさせる
				SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(fadetime : 0.5f);
				while(SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
				{
					yield return null;
				}
			}

			//表示対象を準備してから表示
			GameObject image_disp_obj = GameObject.Find("MainImage");
			var image_disp_anim = image_disp_obj.GetComponent<TweenDispControl>();

			//RectTransformではX, Y, Zの設定ができず、sizeDeltaで設定する必要がある。
			var rect_2 = image_disp_obj.GetComponent<RectTransform>().sizeDelta;

			//縦を基準に拡大率を算出
			rect_2.x = 1920f;
			// MainImage gets the same size and start position as MainImage2, so the swap below
			// shows no jump.
			rect_2.y = 1920f * (sprite_image.rect.height / sprite_image.rect.width);

			//RectTransfomは中央表示なので片方方向にしかスクロールしたくない場合の処理
			if(!is_vertical_scroll)
			{
				//横画像の場合横で16:9と同じ大きさになるように拡大率を算出
				rect_2.x = 1080f * (sprite_image.rect.width / sprite_image.rect.height);
				rect_2.y = 1080f;
			}

			//サイズを変更
			image_disp_obj.GetComponent<RectTransform>().sizeDelta = rect_2;

			//上下左右の表示位置を初期化
			if(is_vertical_scroll)
			{
				image_disp_obj.GetComponent<RectTransform>().SetLocalPositionX(0);
				image_disp_obj.GetComponent<RectTransform>().SetLocalPositionY(max_scroll_value);
			}
			else
			{
				image_disp_obj.GetComponent<RectTransform>().SetLocalPositionX(-max_scroll_value);
				image_disp_obj.GetComponent<RectTransform>().SetLocalPositionY(0);
			}

			image_disp_anim.GetComponent<Image>().sprite = sprite_image;
			image_disp_anim.disp();
			image_disp_anim.change_immediate();

			//フェードアウトさせる
			image_anim.hide();
			// Once MainImage shows the picture, MainImage2 is hidden at once.
			image_anim.change_immediate();

			//オート送りにするかどうか指定
			bool auto_scroll = true;

			float scroll_value = max_scroll_value;

			while(true)
			{
				//次の絵へ進むかどうかを判定
				if(MyInput.GetButtonDown(MyInput.Label.Submit) && is_multi)
				{
					next_move_ = NEXT_MOVE.ANOTHER_PAGE;
					break;
				}

				//ギャラリー閉じるかを判定
				if(MyInput.GetButtonDown(MyInput.Label.Cancel))
				{
					next_move_ = NEXT_MOVE.CLOSE;
					break;
				}

				//前の絵への処理
				//LRボタンでページめくり
				if(MyInput.GetButtonDown(MyInput.Label.L1))
				{
					SoundManager.Instance.PlaySE(SE.BUTTON);
					next_move_ = NEXT_MOVE.PREV_IMAGE;
					break;
				}

				if(MyInput.GetButtonDown(MyInput.Label.R1))
				{
					SoundManager.Instance.PlaySE(SE.BUTTON);
					next_move_ = NEXT_MOVE.NEXT_IMAGE;
					break;
				}

				//オート送りの場合は値を変更する
				if(auto_scroll)
				{
					// Auto scroll moves about 2 units per 60 fps frame, scaled by frame time,
					// until any directional input turns it off for the rest of this picture.
					scroll_value -= Time.deltaTime / 0.01666f * 2;
				}

				// Triangle toggles the captions; a mouse click toggles them only while they are
				// hidden.
				if(MyInput.GetButtonDown(MyInput.Label.Triangle) || (!button_caption_root.is_disp() && Input.GetMouseButtonDown(0)))
				{
					SetCaptionDisp(!GameObject.Find("ButtonCaptionRoot").GetComponent<TweenDispControl>().is_disp());
				}

				//アナログ方向パッド処理
				if(Input.GetAxis("Vertical") < -0.05f)
				{
					auto_scroll = false;
					// Both analog branches use the same formula: a negative axis adds to
					// scroll_value and a positive one subtracts, at up to 4 units per 60 fps
					// frame; values within 0.05 of zero are ignored.
					scroll_value -= Time.deltaTime / 0.01666f * 4f * Input.GetAxis("Vertical");
				}
				//下が0.05,つまり上の場合
				else if(Input.GetAxis("Vertical") > 0.05f)
				{
					auto_scroll = false;
					scroll_value -= Time.deltaTime / 0.01666f * 4f * Input.GetAxis("Vertical");
				}
				//デジタル方向パッド処理  
				else if((is_vertical_scroll && MyInput.GetButton(MyInput.Label.Down)) || (!is_vertical_scroll && MyInput.GetButton(MyInput.Label.Right)))
				{
					//オート送りしない
					auto_scroll = false;

					// Digital input uses Down/Up for vertical images and Right/Left for horizontal
					// ones, at a fixed 4 units per 60 fps frame.
					scroll_value += Time.deltaTime / 0.01666f * 4;
				}
				else if((is_vertical_scroll && MyInput.GetButton(MyInput.Label.Up)) || (!is_vertical_scroll && MyInput.GetButton(MyInput.Label.Left)))
				{
					//オート送りしない
					auto_scroll = false;

					scroll_value -= Time.deltaTime / 0.01666f * 4;
				}

				// Clamping keeps the picture within the range computed above, whatever the inputs
				// added.
				scroll_value = Mathf.Clamp(scroll_value,min_scroll_value,max_scroll_value);
				//スクロール更新
				if(is_vertical_scroll)
				{
					image_disp_obj.GetComponent<RectTransform>().SetLocalPositionX(0);
					image_disp_obj.GetComponent<RectTransform>().SetLocalPositionY(scroll_value);
				}
				else//左右は右がディフォで反対がマイナス
				{
					// The x position takes the negated value, matching the start position of
					// -max_scroll_value.
					image_disp_obj.GetComponent<RectTransform>().SetLocalPositionX(-scroll_value);
					image_disp_obj.GetComponent<RectTransform>().SetLocalPositionY(0);
				}

				yield return null;
			}

			yield return null;
		}

		//ムービーを参照するサブコルーチン
		private IEnumerator DispMovieCoroutineSub(string image_file_name)
		{
			// Movies get only the fixed captions: no multi-page and no scroll entry.
			SetCaption(false, false);
			SetCaptionDisp(true);

			SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, fadetime : 0.5f);

			//フェードが終わるまで待機
			while(SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
			{
				yield return null;
			}

			// The movie plays on the same VideoPlayerSub as the background loop, so the background
			// loop is restarted after the movie closes.
			var video_player = transform.Find("VideoPlayerSub").GetComponent<VideoPlayerControl>();
			var movie_image = transform.Find("MovieImage");
			var white_image = transform.Find("WhiteImage");

			video_player.PlayMovie(image_file_name, loop_flag: true, fade_duration: 0, disp_alpha: 1, auto_hide: true);
			while(video_player.IsPreparing())
			{
				yield return null;
			}

			// The white image is turned on, and the movie image is moved right after it among its
			// siblings so it draws above the white image.
			white_image.GetComponent<Image>().enabled = true;

			//「背面に動画を再生」しているように他の画面より背面に押しやる行為
			var old_pos = movie_image.GetSiblingIndex();
			movie_image.SetSiblingIndex(white_image.GetSiblingIndex() + 1);

			SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(fadetime : 0.5f);

			//フェードが終わるまで待機
			while(SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
			{
				yield return null;
			}

			// Same exit keys as the image viewer apart from Submit, which is not read here.
			while(true)
			{
				//フェードアウトさせて画面を閉じる。
				if(MyInput.GetButtonDown(MyInput.Label.Cancel))
				{
					//次に何をするか指定する
					next_move_ = NEXT_MOVE.CLOSE;
					break;
				}

				//前の絵への処理
				//LRボタンでページめくり
				if(MyInput.GetButtonDown(MyInput.Label.L1))
				{
					SoundManager.Instance.PlaySE(SE.BUTTON);
					next_move_ = NEXT_MOVE.PREV_IMAGE;
					break;
				}

				if(MyInput.GetButtonDown(MyInput.Label.R1))
				{
					SoundManager.Instance.PlaySE(SE.BUTTON);
					next_move_ = NEXT_MOVE.NEXT_IMAGE;
					break;
				}

				if(MyInput.GetButtonDown(MyInput.Label.Triangle) || (!button_caption_root.is_disp() && Input.GetMouseButtonDown(0)))
				{
					SetCaptionDisp(!GameObject.Find("ButtonCaptionRoot").GetComponent<TweenDispControl>().is_disp());
				}

				yield return null;
			}

			// Fades to black before the sibling order and the white image are restored, so the
			// change is not seen.
			SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, fadetime : 0.5f);

			//フェードが終わるまで待機
			while(SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
			{
				yield return null;
			}

			//位置を復元させて、表示を消す
			movie_image.SetSiblingIndex(old_pos);
			white_image.GetComponent<Image>().enabled = false;
			// The background loop is restarted only outside low resolution mode, as in
			// InitCoroutine.
			if(!SingletonMonoBehaviour<UserData>.Instance.GetIsLowResolutionMode())
			{
				video_player.PlayMovie("MOV_config_effect.mp4", loop_flag: true, fade_duration: 0, disp_alpha: 1, auto_hide: true);
				while(video_player.IsPreparing())
				{
					yield return null;
				}
			}
			var hide_image = GameObject.Find("MainImage").GetComponent<TweenDispControl>();
			hide_image.hide();
			hide_image.change_immediate();

			//閉じると判定した場合
			if(next_move_ == NEXT_MOVE.CLOSE)
			{
				SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(fadetime : 0.5f);

				//フェードが終わるまで待機
				while(SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
				{
					yield return null;
				}
			}

			yield return null;
		}

		/*--------------------------------------------テクスチャの拡大縮小--------------------------------------------*/
		private Texture2D ScaleTexture (Texture2D source, int targetWidth, int targetHeight) {
			//テクスチャの取得
			Texture2D result = new Texture2D (targetWidth, targetHeight, source.format, true);

			//縮小数の取得
			Color[] rpixels = result.GetPixels (0);
			// Both expressions reduce to 1 / targetWidth and 1 / targetHeight, the step in
			// normalized texture coordinates per target pixel.
			float incX = ((1.0f / source.width) * ((float)source.width / targetWidth));
			float incY = ((1.0f / source.height) * ((float)source.height / targetHeight));
			for (int px = 0; px < rpixels.Length; px++) {
				// The flat index is split into column and row; with targetWidth 4, px 6 is column
				// 2 and row 1, sampled at u = 2 / 4 = 0.5 and v = 1 / targetHeight.
				rpixels [px] = source.GetPixelBilinear (incX * ((float)px % targetWidth), incY * Mathf.Floor (px / targetWidth));
			}
			result.SetPixels (rpixels, 0);
			// Apply uploads the pixels written with SetPixels.
			result.Apply ();
			return result;
		}

		/*--------------------------------------------指定した画像の読み込み--------------------------------------------*/
		//指定したスロット番号のデータを読み込む
		private IEnumerator LoadCoroutine(int slot_index)
		{
			//指定したスロット番号の要素を取得
			var slot_image = GameObject.Find("saveslot" + slot_index.ToString("00")).transform.Find("Image");

			//サムネが表示されていなかったら無視
			if(slot_image.GetComponent<Image>().enabled == false) yield break;

			// Only a slot whose thumbnail Image is enabled continues; the loading dialog shows
			// before the sound and fade changes.
			CommonDialog.DispMessageDialog("now loading...", 0f);

			//待機させる
			yield return new WaitForSecondsRealtime(0.3f);
			SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT, 0.5f);
			SoundManager.Instance.PlaySE(SE.金貨の音);

			//フェードアウトさせる
			SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, fadetime: 0.5f);
			yield return new WaitForSecondsRealtime(0.1f);

			CommonDialog.HideMessageDialog();
			// The novel scene request gets the page-and-slot index from GetSaveDataIndex; the
			// coroutine then waits until the fade to black has finished.
			SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("", GetSaveDataIndex(slot_index), "", false);

			while(SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
			{
				yield return null;
			}

			yield return null;
		}
	}
}
