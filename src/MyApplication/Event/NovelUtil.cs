/*
 * Static helpers that an event script uses to drive the novel scene. They hold the shared
 * resolution and scale fields, write text into the object named "MessageWindow", and create,
 * place, tint and destroy image objects under the fore or back page of the NovelPageManager on
 * "NovelSceneRoot". set_param has to run before images are laid out, because StillDispSub and
 * StillSetposition multiply script offsets by target_image_scale and sprite sizes by image_scale.
 * SerializeGlobalField and Serialize rebuild this state on load. Images are looked up by the name
 * prefix + "_" + layer, so the display, colour, position and hide calls for one picture must pass
 * the same prefix and layer.
 */
using MyApplication.Label;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace MyApplication.Event
{
	//イベントスクリプト内での表示関係等のまとめ処理クラス
	internal class NovelUtil
	{
		//使用言語サブフォルダ
		public static string get_language_path()
		{
			// Builds "ks_" + the language tag for the user's current LanguageIndex + "/", and logs
			// the result on every call.
			string language_path = "ks_" + SingletonMonoBehaviour<LanguageDataManager>.Instance.GetLanguageTag(SingletonMonoBehaviour<UserData>.Instance.LanguageIndex) + "/";
			Debug.Log(language_path);
			return language_path;
		}

		//シナリオIDを返す
		public static NovelUtil.ScenarioTypeID get_scenario_type()
		{
			// Maps script_root_path to an ID by exact string match; any other path, including one
			// missing the trailing slash, gives NUM.
			if (NovelUtil.script_root_path == "scenario/")
			{
				return NovelUtil.ScenarioTypeID.HONPEN;
			}
			if (NovelUtil.script_root_path == "scenarioFD/")
			{
				return NovelUtil.ScenarioTypeID.ANOTHER;
			}
			if (NovelUtil.script_root_path == "scenario_append/")
			{
				return NovelUtil.ScenarioTypeID.REIN;
			}
			if (NovelUtil.script_root_path == "scenario_ss/")
			{
				return NovelUtil.ScenarioTypeID.SS;
			}
			return NovelUtil.ScenarioTypeID.NUM;
		}

		//基本解像度とサブフォルダをセットする
		public static void set_param(float base_res_x, float base_res_y, string root_path)
		{
			NovelUtil.base_resolution_x = base_res_x;
			NovelUtil.base_resolution_y = base_res_y;
			// image_scale does not depend on the arguments; with the field defaults it is 1920 /
			// 3840 = 0.5.
			NovelUtil.image_scale = NovelUtil.target_image_resolution_x / NovelUtil.resource_image_resolution_x;
			// Example: a base width of 800 gives 1920 / 800 = 2.4, so resolution_x = (int)(800 *
			// 2.4 + 0.5) = 1920 and a base height of 600 gives (int)(1440.5) = 1440; the + 0.5
			// rounds positive values to the nearest integer.
			NovelUtil.target_image_scale = NovelUtil.target_image_resolution_x / NovelUtil.base_resolution_x;
			NovelUtil.resolution_x = (int)(NovelUtil.base_resolution_x * NovelUtil.target_image_scale + 0.5f);
			NovelUtil.resolution_y = (int)(NovelUtil.base_resolution_y * NovelUtil.target_image_scale + 0.5f);
			// The derived fields are only recomputed here, so writing base_resolution_x directly
			// leaves target_image_scale and resolution_x stale until set_param is called.
			NovelUtil.script_root_path = root_path;
		}

		//基本解像度とサブフォルダをシリアライズする
		public static void SerializeGlobalField(BinarySerializer se)
		{
			// The order of these three fields is the stored format; loading reads them back in the
			// same order.
			se.Serialize(ref NovelUtil.base_resolution_x);
			se.Serialize(ref NovelUtil.base_resolution_y);
			se.Serialize(ref NovelUtil.script_root_path);
			// On load the three fields have just been overwritten, so set_param recomputes the
			// scale and resolution values from them.
			if (se.IsLoad)
			{
				NovelUtil.set_param(NovelUtil.base_resolution_x, NovelUtil.base_resolution_y, NovelUtil.script_root_path);
			}
		}

		public static bool GetEnterInput(EventScriptParser script)
		{
			// An enter press does not count while the script is paused.
			return script.GetEnterInput() && !script.PauseFlag;
		}

		// メッセージウィンドウの表示処理
		public static IEnumerator MessageWindowWaitEnd(EventScriptParser script)
		{
			// flip_sec counts the seconds spent waiting after the text has finished and no voice
			// is playing; auto mode compares it with AutoWaitTime.
			float flip_sec = 0f;
			CommonMesWin mes_win = GameObject.Find("MessageWindow").GetComponent<CommonMesWin>();
			// The page delay plus MIN_PAGE_DELAY is taken as milliseconds, so a sum of 1500 gives
			// an AutoWaitTime of 1.5 seconds.
			script.AutoWaitTime = (SingletonMonoBehaviour<UserData>.Instance.TextPageDelay + UserData.MIN_PAGE_DELAY) / 1000f;

			while (true)
			{
				// Rechecked every frame, so a change to the skip setting takes effect while the
				// window is waiting.
				bool is_already_read = SingletonMonoBehaviour<UserData>.Instance.IsAlreadyRead(script.CurrentTag) || SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.SKIP_DISPITE_READ_OR_NOT);
				// If any advance request arrives while text is still being typed, it only
				// completes the text through textput_set_end. A later request, once the text is
				// complete, leaves the loop; in skip mode this happens on the next frame.
				if ((NovelUtil.GetEnterInput(script) || (script.IsSkipMode && is_already_read) || script.chapter_skip_flag_ || (script.IsAutoMode && flip_sec > script.AutoWaitTime)))
				{
					if (mes_win.is_textput_end())
					{
						break;
					}
					mes_win.textput_set_end();
				}

				// The auto timer only advances while the text is fully shown and no voice is
				// playing, so auto mode waits for the voice to end before counting.
				if (mes_win.is_textput_end() && !SoundManager.Instance.IsPlayingVoice())
				{
					flip_sec += Time.deltaTime;
				}
				yield return null;
			}

			// Cleared each time the page is advanced.
			SingletonMonoBehaviour<TransitionManager>.Instance.back_jump_saved_flag_ = false;
			yield break;
		}
		public static void MessageWindowDisp(string str)
		{
			GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().disp(str);
		}
		public static void MessageWindowClear()
		{
			// disp("") is only called when the window reports that it is displayed.
			if (GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().is_disp())
			{
				GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().disp("");
			}
		}
		public static void MessageWindowHide()
		{
			// Hiding also clears the speaker name, so the next display starts without a stale
			// speaker.
			GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().hide();
			GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().disp_speaker("");
		}
		public static void MessageWindowAdd(string str)
		{
			GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().add(str);
		}

		public static void MessageWindowSetSpeaker(string str)
		{
			GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().disp_speaker(str);
		}

		public static void MessageWindowSetSpeakerDelayed()
		{
			GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().clear_speaker_delay();
		}

		public static void MessageWindowAddDelay(float delay)
		{
			GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().add_delay(delay);
		}
		public static void StillDisp(string storage, int layer, string page, Vector2 offset)
		{
			// Script stills use the prefix "ScriptImage" and take the non-fgimg path, so their
			// sprite is searched in the background and UI bundles, with no reordering and no flip.
			NovelUtil.StillDispSub(storage, layer.ToString(), page, "ScriptImage", false, offset, false, false);
		}

		public static void StillHide(int layer, string page)
		{
			NovelUtil.StillHideSub(layer.ToString(), page, "ScriptImage");
		}

		/// <summary>
		/// Returns null when no such image exists. As in the other helpers, any page string other
		/// than "back" selects the fore page.
		/// </summary>
		public static GameObject GetStillObject(int layer, string page)
		{
			NovelPageManager page_manager = GameObject.Find("NovelSceneRoot").GetComponent<NovelPageManager>();
			GameObject page_object = null;
			if (page == "back")
			{
				page_object = page_manager.GetBackPage();
			}
			else
			{
				page_object = page_manager.GetForePage();
			}
			string object_name = "ScriptImage" + "_" + layer.ToString();
			Transform image_transform = page_object.transform.Find(object_name);
			if (image_transform)
			{
				return image_transform.gameObject;
			}
			return null;
		}

		/// <summary>
		/// Saves or loads every child image of one page in a single symmetric sequence. On save,
		/// values are read from each child and then passed through the serializer; on load, the
		/// same calls overwrite the defaults and the image is rebuilt with StillDispSub and
		/// StillSetColor.
		/// </summary>
		public static void Serialize(BinarySerializer serializer, bool is_fore)
		{

			NovelPageManager page_manager = GameObject.Find("NovelSceneRoot").GetComponent<NovelPageManager>();
			GameObject page_object = null;
			if (is_fore)
			{
				page_object = page_manager.GetForePage();
			}
			else
			{
				page_object = page_manager.GetBackPage();
			}

			int child_count = page_object.transform.childCount;
			// On load this call replaces child_count with the stored count, so the loop runs once
			// per saved image.
			serializer.Serialize(ref child_count);
			for (int i = 0; i < child_count; i++)
			{
				string sprite_name = "";
				string prefix_objname = "";
				string layer = "";
				bool is_fgimg = false;
				Vector2 offset = Vector2.zero;
				Vector3 local_scale = Vector3.zero;
				Vector3 color_rgb = Vector3.one;
				Vector3 gamma = Vector3.one;
				bool is_grayscale = false;
				if (!serializer.IsLoad)
				{
					Transform child = page_object.transform.GetChild(i);
					RectTransform rect_transform = child.GetComponent<RectTransform>();
					sprite_name = child.GetComponent<Image>().sprite.name;
					// "(Clone)" is removed so that the stored name can be used to look up the
					// sprite again on load.
					sprite_name = sprite_name.Replace("(Clone)", "");
					// Child names must have the form prefix_layer; a name without an underscore
					// makes index 1 out of range and throws.
					prefix_objname = child.name.Split(new char[]
					{
						'_'
					})[0];
					layer = child.name.Split(new char[]
					{
						'_'
					})[1];
					is_fgimg = (child.name.IndexOf("Chara") != -1);
					// Dividing by target_image_scale turns the position back into base-resolution
					// units, the inverse of StillDispSub; for example, an anchored x of 240 with a
					// scale of 2.4 is stored as 100.
					offset.Set(rect_transform.anchoredPosition.x / NovelUtil.target_image_scale, rect_transform.anchoredPosition.y / NovelUtil.target_image_scale);
					local_scale = child.transform.localScale;
					color_rgb = new Vector3(child.GetComponent<Image>().color.r, child.GetComponent<Image>().color.g, child.GetComponent<Image>().color.b);
					if (child.GetComponent<Image>().material.name == NovelUtil.shader_name_list[(int)NovelUtil.ShaderType.GRAY_GAMMA])
					{
						is_grayscale = true;
					}
					if (child.GetComponent<GammaShader>() && child.GetComponent<GammaShader>().enabled)
					{
						gamma = child.GetComponent<GammaShader>().gamma;
					}
				}
				serializer.Serialize(ref sprite_name);
				serializer.Serialize(ref prefix_objname);
				serializer.Serialize(ref layer);
				serializer.Serialize(ref is_fgimg);
				serializer.Serialize(ref offset);
				serializer.Serialize(ref local_scale);
				// Colour, gamma and grayscale exist only in data of version GAMEDATA_VER_DEV_04 or
				// later. Older data keeps the defaults: white colour, gamma of one and no
				// grayscale.
				if (serializer.VersionCode >= EventScriptSaveData.GAMEDATA_VER_DEV_04)
				{
					serializer.Serialize(ref color_rgb);
					serializer.Serialize(ref gamma);
					serializer.Serialize(ref is_grayscale);
				}
				if (serializer.IsLoad)
				{
					// The flip is recovered from a negative x scale; StillDispSub always sets the
					// scale to plus or minus one, so no other scale is restored.
					NovelUtil.StillDispSub(sprite_name, layer, is_fore ? "fore" : "back", prefix_objname, is_fgimg, offset, false, local_scale.x < 0f);
					// A stored gamma equal to Vector3.one is passed as null, so an image that is
					// not grayscale gets the default material back instead of a gamma material.
					NovelUtil.StillSetColor(layer, is_fore ? "fore" : "back", prefix_objname, true, new Color(color_rgb.x, color_rgb.y, color_rgb.z), gamma != Vector3.one ? new Vector3?(gamma) : null, is_grayscale);
				}
			}
		}

		/// <summary>
		/// Returns without changes when no image exists. Applies the colour when given, then picks
		/// the shader: grayscale first, then gamma, otherwise the default.
		/// </summary>
		internal static void StillSetColor(string layer, string page, string prefix_objname, bool is_fgimg, Color? color, Vector3? gamma, bool is_grayscale)
		{
			NovelPageManager page_manager = GameObject.Find("NovelSceneRoot").GetComponent<NovelPageManager>();
			GameObject page_object = null;
			if (page == "back")
			{
				page_object = page_manager.GetBackPage();
			}
			else
			{
				page_object = page_manager.GetForePage();
			}
			string name = prefix_objname+ "_" + layer;
			Transform image_transform = page_object.transform.Find(name);
			GameObject image_object = null;
			if (image_transform == null)
			{
				return;
			}
			image_object = image_transform.gameObject;

			
			if (color != null)
			{
				image_object.GetComponent<Image>().color = color.Value;
			}

			// Grayscale wins over gamma when both are requested.
			NovelUtil.ShaderType shaderType = NovelUtil.ShaderType.DEFAULT;
			if (is_grayscale)
			{
				shaderType = NovelUtil.ShaderType.GRAY_GAMMA;
			}
			else if(gamma != null)
			{
				shaderType = NovelUtil.ShaderType.GAMMA;
			}

			// The material is only replaced when its current name differs from the name listed for
			// the chosen shader type, so repeated calls keep the existing material instance.
			if (image_object.GetComponent<Image>().material.name != NovelUtil.shader_name_list[(int)shaderType])
			{
				if (shaderType == NovelUtil.ShaderType.DEFAULT)
				{
					image_object.GetComponent<Image>().material = null;
					if (image_object.GetComponent<GammaShader>())
					{
						image_object.GetComponent<GammaShader>().enabled = false;
					}
				}
				else
				{
					// new Material copies the material from MaterialManager, so each image gets
					// its own instance and its GammaShader settings do not affect other images.
					image_object.GetComponent<Image>().material = new Material(SingletonMonoBehaviour<UserData>.Instance.GetComponent<MaterialManager>().GetMaterial(NovelUtil.shader_name_list[(int)shaderType]));

					if (!image_object.GetComponent<GammaShader>())
					{
						image_object.AddComponent<GammaShader>();
					}
					image_object.GetComponent<GammaShader>().enabled = true;
					image_object.GetComponent<GammaShader>().SetMaterial(image_object.GetComponent<Image>().material);
				}
			}
			// With a non-default shader, gamma is set on every call, and reset to Vector3.one when
			// none is given, for example grayscale without gamma.
			if (shaderType != NovelUtil.ShaderType.DEFAULT)
			{
				if (gamma!=null)
				{
					image_object.GetComponent<GammaShader>().gamma = gamma.Value;
				}
				else
				{
					image_object.GetComponent<GammaShader>().gamma = Vector3.one;
				}
			}
		}
		/// <summary>
		/// Loads the sprite, finds or creates the object prefix_layer under the chosen page, then
		/// sizes it and anchors it at the top centre. Returns without touching the page when the
		/// sprite is not found.
		/// </summary>
		public static void StillDispSub(string storage, string layer, string page, string prefix_objname, bool is_fgimg, Vector2 offset, bool set_sort_upper = false, bool fliplr = false)
		{
			Sprite sprite = null;
			if (!is_fgimg)
			{
				// Background search order: the language-specific "bgimage_" + tag bundle, then
				// "bgimage", then "ui_images".
				string name = "bgimage_" + SingletonMonoBehaviour<LanguageDataManager>.Instance.GetLanguageTag(SingletonMonoBehaviour<UserData>.Instance.LanguageIndex);
				//指定フォルダを検索
				sprite = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetSpriteData(name, storage);
				if (!sprite)
				{
					//言語なしフォルダを検索
					sprite = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetSpriteData("bgimage", storage);
				}
				if (!sprite)
				{
					//背景でなかった場合は最後にUIフォルダを検索
					sprite = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetSpriteData("ui_images", storage);
				}
				//見つからなかった場合は何もしない
				if (!sprite)
				{
					return;
				}
			}
			else
			{
				// The atlas name is the storage text before its first "_", so "abc_01" is looked
				// up in atlas "abc". A storage name without "_" gives IndexOf = -1, and Substring
				// then throws.
				sprite = ((UnityEngine.U2D.SpriteAtlas)SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetData("fgimage_pack", storage.Substring(0, storage.IndexOf("_")))).GetSprite(storage);
				if (!sprite)
				{
					Debug.LogError("Image:"+ storage+ " is not found.");
					return;
				}
			}
			NovelPageManager page_manager = GameObject.Find("NovelSceneRoot").GetComponent<NovelPageManager>();
			GameObject page_object = null;
			if (page == "back")
			{
				page_object = page_manager.GetBackPage();
			}
			else
			{
				page_object = page_manager.GetForePage();
			}
			string object_name = prefix_objname + "_" + layer;
			Transform image_transform = page_object.transform.Find(object_name);
			GameObject image_object = null;
			if (image_transform == null)
			{
				// A new object gets a RectTransform and an Image and is appended as the page's
				// last child.
				image_object = new GameObject(object_name, new Type[]
				{
					typeof(RectTransform)
				});
				image_object.transform.SetParent(page_object.transform);
				image_object.AddComponent<Image>();
			}
			else
			{
				image_object = image_transform.gameObject;
				if (set_sort_upper)
				{
					// set_sort_upper moves an existing object to the end of the sibling list so
					// that it draws above the others on its page; new objects are already last.
					image_object.transform.SetSiblingIndex(image_object.transform.parent.childCount);
				}				
			}
			RectTransform rect_transform = image_object.GetComponent<RectTransform>();
			// The default size is the sprite rect times image_scale, so a 3840-pixel-wide sprite
			// becomes 1920. Below, the size from FgImageDataManager replaces it for foreground
			// images, and for backgrounds when data exists.
			rect_transform.sizeDelta = new Vector2(sprite.rect.width * NovelUtil.image_scale, sprite.rect.height * NovelUtil.image_scale);

			if (is_fgimg)
			{
				float rate = NovelUtil.get_scenario_type() == NovelUtil.ScenarioTypeID.REIN ? 1.0f : 1.0f;
				rect_transform.sizeDelta = new Vector2(SingletonMonoBehaviour<FgImageDataManager>.Instance.GetFgImageData(storage).width * NovelUtil.image_scale * rate, SingletonMonoBehaviour<FgImageDataManager>.Instance.GetFgImageData(storage).height * NovelUtil.image_scale * rate);
			}
			else
			{
				float rate = NovelUtil.get_scenario_type() == NovelUtil.ScenarioTypeID.REIN ? 1.0f : 1.0f;
				FgImageDataManager.ImageInfo bgimage = SingletonMonoBehaviour<FgImageDataManager>.Instance.GetBgImageData(storage);
				if (bgimage != null)
				{
					rect_transform.sizeDelta = new Vector2(bgimage.width * NovelUtil.image_scale * rate, bgimage.height * NovelUtil.image_scale * rate);
				}
			}
			// A negative x scale mirrors the image; Serialize reads the flip back from this sign.
			rect_transform.localScale = new Vector3(fliplr ? -1f : 1f, 1f, 1f);
			Vector2 anchorMin = rect_transform.anchorMin;
			anchorMin.x = 0.5f;
			anchorMin.y = 1f;
			rect_transform.anchorMin = anchorMin;
			Vector2 anchorMax = rect_transform.anchorMax;
			anchorMax.x = 0.5f;
			anchorMax.y = 1f;
			// Anchors and pivot sit at the top centre, so the offset is measured from the top
			// centre of the page in base units; (100, -50) at scale 2.4 becomes (240, -120).
			rect_transform.pivot = new Vector2(0.5f, 1f);
			rect_transform.anchorMax = anchorMax;
			rect_transform.anchoredPosition = new Vector2(offset.x * NovelUtil.target_image_scale, offset.y * NovelUtil.target_image_scale);
			// Resets z to 0 and keeps x and y.
			rect_transform.localPosition = new Vector3(rect_transform.localPosition.x, rect_transform.localPosition.y, 0f);
			image_object.GetComponent<Image>().sprite = sprite;
		}

		/// <summary>
		/// True when an object named prefix_layer exists under the chosen page.
		/// </summary>
		public static bool StillIsDisp(string layer, string page, string prefix_objname, bool is_fgimg)
		{
			NovelPageManager page_manager = GameObject.Find("NovelSceneRoot").GetComponent<NovelPageManager>();
			GameObject page_object = null;
			if (page == "back")
			{
				page_object = page_manager.GetBackPage();
			}
			else
			{
				page_object = page_manager.GetForePage();
			}
			string name = prefix_objname + "_" + layer;
			return !(page_object.transform.Find(name) == null);
		}

		/// <summary>
		/// Only moves an existing image, with the same top-centre anchoring and scaling as
		/// StillDispSub; returns false when the image is absent.
		/// </summary>
		public static bool StillSetposition(string layer, string page, string prefix_objname, bool is_fgimg, Vector2 offset)
		{
			NovelPageManager page_manager = GameObject.Find("NovelSceneRoot").GetComponent<NovelPageManager>();
			GameObject page_object = null;
			if (page == "back")
			{
				page_object = page_manager.GetBackPage();
			}
			else
			{
				page_object = page_manager.GetForePage();
			}
			string name = prefix_objname + "_" + layer;
			Transform image_transform = page_object.transform.Find(name);
			if (image_transform == null)
			{
				return false;
			}
			RectTransform rect_transform = image_transform.gameObject.GetComponent<RectTransform>();
			Vector2 anchorMin = rect_transform.anchorMin;
			anchorMin.x = 0.5f;
			anchorMin.y = 1f;
			rect_transform.anchorMin = anchorMin;
			Vector2 anchorMax = rect_transform.anchorMax;
			anchorMax.x = 0.5f;
			anchorMax.y = 1f;
			rect_transform.pivot = new Vector2(0.5f, 1f);
			rect_transform.anchorMax = anchorMax;
			rect_transform.anchoredPosition = new Vector2(offset.x * NovelUtil.target_image_scale, offset.y * NovelUtil.target_image_scale);
			return true;
		}

		public static void StillHideSub(string layer, string page, string prefix_objname)
		{
			NovelPageManager page_manager = GameObject.Find("NovelSceneRoot").GetComponent<NovelPageManager>();
			GameObject page_object = null;
			if (page == "back")
			{
				page_object = page_manager.GetBackPage();
			}
			else
			{
				page_object = page_manager.GetForePage();
			}
			string name = prefix_objname + "_" + layer;
			Transform image_transform = page_object.transform.Find(name);
			if (image_transform == null)
			{
				return;
			}
			// Unity destroys the object at the end of the frame, so a Find in the same frame can
			// still return it.
			UnityEngine.Object.Destroy(image_transform.gameObject);
		}

		public static void StillHideAll()
		{
			NovelPageManager page_manager = GameObject.Find("NovelSceneRoot").GetComponent<NovelPageManager>();
			// Removes every Image under both pages, whatever its prefix or layer.
			foreach (Image image in page_manager.GetForePage().transform.GetComponentsInChildren<Image>())
			{
				UnityEngine.Object.Destroy(image.gameObject);
			}
			foreach (Image image in page_manager.GetBackPage().transform.GetComponentsInChildren<Image>())
			{
				UnityEngine.Object.Destroy(image.gameObject);
			}
		}

		public static void RequestAutoSave()
		{
			NovelSceneMain novel_scene_main = GameObject.Find("NovelSceneRoot").GetComponent<NovelSceneMain>();
			// Auto save slots rotate: the index is incremented and wraps to 0 when it reaches
			// PAGE_IMAGE_NUM, so with a count of 10, index 9 is followed by 0. The index is stored
			// before SaveExec writes into that slot.
			SingletonMonoBehaviour<UserData>.Instance.LastAutoSavedIndex++;
			if (SaveMenu.PAGE_IMAGE_NUM <= SingletonMonoBehaviour<UserData>.Instance.LastAutoSavedIndex)
			{
				SingletonMonoBehaviour<UserData>.Instance.LastAutoSavedIndex = 0;
			}
			novel_scene_main.SaveExec(SaveMenu.AUTO_PAGE_INDEX, SingletonMonoBehaviour<UserData>.Instance.LastAutoSavedIndex);
		}

		public static IEnumerator RequestAutoSaveAsync()
		{
			NovelSceneMain novel_scene_main = GameObject.Find("NovelSceneRoot").GetComponent<NovelSceneMain>();
			
			// Waits until any save already running has finished before taking the next slot.
			while (novel_scene_main.IsSaving)
			{
				// セーブ後にオートセーブ情報を更新して保存するのでセーブの処理が走るまで待つ
				yield return null;
			}

			SingletonMonoBehaviour<UserData>.Instance.LastAutoSavedIndex++;
			if (SaveMenu.PAGE_IMAGE_NUM <= SingletonMonoBehaviour<UserData>.Instance.LastAutoSavedIndex)
			{
				SingletonMonoBehaviour<UserData>.Instance.LastAutoSavedIndex = 0;
			}
			novel_scene_main.SaveExec(SaveMenu.AUTO_PAGE_INDEX, SingletonMonoBehaviour<UserData>.Instance.LastAutoSavedIndex);

			// セーブの処理が終わるまで待つ
			while (novel_scene_main.IsSaving)
			{
				yield return null;
			}

			// Waits one more frame after saving ends before the coroutine finishes.
			yield return null;
			yield break;
		}

		public static void RequestQuickSave()
		{
			NovelSceneMain novel_scene_main = GameObject.Find("NovelSceneRoot").GetComponent<NovelSceneMain>();
			SingletonMonoBehaviour<UserData>.Instance.LastQuickSavedIndex++;
			if (SaveMenu.PAGE_IMAGE_NUM <= SingletonMonoBehaviour<UserData>.Instance.LastQuickSavedIndex)
			{
				SingletonMonoBehaviour<UserData>.Instance.LastQuickSavedIndex = 0;
			}
			novel_scene_main.SaveExec(SaveMenu.QUICK_PAGE_INDEX, SingletonMonoBehaviour<UserData>.Instance.LastQuickSavedIndex);
		}

		public static IEnumerator RequestQuickSaveAsync()
		{
			// The saving dialog is shown first, then a 0.2 second wait in real time, which
			// Time.timeScale does not affect, runs before the save starts.
			CommonDialog.DispMessageDialog(SystemMessageDataManager.GetMessage(SystemMessage.MENU_QUICKSAVE_SAVING), 0f);
			yield return new WaitForSecondsRealtime(0.2f);

			NovelSceneMain novel_scene_main = GameObject.Find("NovelSceneRoot").GetComponent<NovelSceneMain>();

			while (novel_scene_main.IsSaving)
			{
				// セーブ後にクイックセーブ情報を更新して保存するのでセーブの処理が走るまで待つ
				yield return null;
			}

			SingletonMonoBehaviour<UserData>.Instance.LastQuickSavedIndex++;
			if (SaveMenu.PAGE_IMAGE_NUM <= SingletonMonoBehaviour<UserData>.Instance.LastQuickSavedIndex)
			{
				SingletonMonoBehaviour<UserData>.Instance.LastQuickSavedIndex = 0;
			}
			novel_scene_main.SaveExec(SaveMenu.QUICK_PAGE_INDEX, SingletonMonoBehaviour<UserData>.Instance.LastQuickSavedIndex);

			// セーブの処理が終わるまで待つ
			while (novel_scene_main.IsSaving)
			{
				yield return null;
			}

			yield return null;
			yield break;
		}

		/// <summary>
		/// The base resolution defaults; set_param and SerializeGlobalField overwrite them.
		/// </summary>
		public static float base_resolution_x = 800f;

		public static float base_resolution_y = 600f;

		public static float resource_image_resolution_x = 3840f;

		public static float aspect_16_9 = 1.7777778f;

		public static float target_image_resolution_x = 1920f;

		/// <summary>
		/// 1920 / 1.7777778 gives about 1080.
		/// </summary>
		public static float target_image_resolution_y = NovelUtil.target_image_resolution_x / NovelUtil.aspect_16_9;

		/// <summary>
		/// Static initializers run in textual order, so these use the defaults above: 2.4, 0.5,
		/// then 1920 and 1440.
		/// </summary>
		public static float target_image_scale = NovelUtil.target_image_resolution_x / NovelUtil.base_resolution_x;

		public static float image_scale = NovelUtil.target_image_resolution_x / NovelUtil.resource_image_resolution_x;

		public static int resolution_x = (int)(NovelUtil.base_resolution_x * NovelUtil.target_image_scale + 0.5f);

		public static int resolution_y = (int)(NovelUtil.base_resolution_y * NovelUtil.target_image_scale + 0.5f);

		/// <summary>
		/// Read by get_scenario_type and saved by SerializeGlobalField.
		/// </summary>
		public static string script_root_path = "scenario/";

		/// <summary>
		/// Keys are ShaderType values cast to int; the names are compared with Image material
		/// names.
		/// </summary>
		private static readonly Dictionary<int, string> shader_name_list = new Dictionary<int, string>() {
			{ 0,""},
			{ 1,"SpriteGamma"},
			{ 2,"SpriteGammaGrayScale"}
		};

		/// <summary>
		/// get_scenario_type returns NUM when the root path matches none of the others.
		/// </summary>
		public enum ScenarioTypeID
		{
			HONPEN,
			ANOTHER,
			REIN,
			SS,
			NUM
		}

		/// <summary>
		/// The order matches the keys in shader_name_list.
		/// </summary>
		private enum ShaderType
		{
			DEFAULT,
			GAMMA,
			GRAY_GAMMA
		}
	}
}
