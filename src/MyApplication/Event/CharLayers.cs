/*
 * Keeps the scene's named characters in one dictionary, where a LayerID of 0 or more marks a
 * character as displayed and a negative one as removed from the screen. Displayed characters are
 * ordered by a PosOrder value. setNewPosX sets it from a keyword, a number or an "n/m" form, and
 * sortByPosOrder then renumbers it to 1..n. getCenterX and getAlignedX turn that order into an X
 * measured from screen centre, which AlignAnimation animates towards. Serialize writes or reads
 * each displayed character with its poses in one fixed field order, and loading needs each saved
 * name to be added already.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MyApplication.Event
{
	class CharLayers
	{
		/// <summary>
		/// Keyed by character name; addChar never replaces an entry, so a name keeps one CharData
		/// for the life of this object.
		/// </summary>
		Dictionary<string, CharData> chars = new Dictionary<string, CharData>();

		public Dictionary<string, CharData> getCharaList()
		{
			return chars;
		}

		public bool isExist(string name)
		{
			return chars.ContainsKey(name);
		}

		public bool isEternal(string name)
		{
			if (!isExist(name))
			{
				return false;
			}

			return chars[name].isEternal();
		}

		/// <summary>
		/// Scans layer IDs 0 to 99 and returns the lowest one no character holds, checking every
		/// character per candidate; returns -1 when all 100 are taken, and removed characters with
		/// a negative LayerID never block a slot.
		/// </summary>
		public int getFreeLayerID()
		{
			// レイヤー100までを空き領域とする
			for (int i = 0; i < 100; i++)
			{
				bool exist = false;
				foreach (KeyValuePair<string, CharData> pair in chars)
				{
					if (pair.Value.LayerID == i)
					{
						exist = true;
					}
				}

				if (!exist)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns null for an unknown name instead of throwing, unlike indexing chars directly.
		/// </summary>
		public CharData getCharData(string name)
		{
			if (chars.ContainsKey(name))
			{
				return chars[name];
			}

			return null;
		}

		/// <summary>
		/// Adding an existing name does nothing, so the eternal flag from the first call stays.
		/// </summary>
		public void addChar(string name, bool eternal = false)
		{
			if (isExist(name))
			{
				return;
			}

			chars[name] = new CharData(name, eternal);
		}

		/// <summary>
		/// Unknown names are ignored, and eternal characters stay unless force is true.
		/// </summary>
		public void delChar(string name, bool force = false)
		{
			if (!isExist(name))
			{
				return;
			}
			if (!force && isEternal(name))
			{
				return;
			}

			chars.Remove(name);
		}

		public void delAllChar()
		{
			chars.Clear();
		}

		/// <summary>
		/// Centre X of slot idx (1-based, may be fractional) when count characters share the width:
		/// with count 2, slot 1 sits at 3/10 and slot 2 at 7/10 of base_resolution_x.
		/// </summary>
		float getCenterX(float idx, int count)
		{
			return NovelUtil.base_resolution_x * (4.0f * idx - 1.0f) / (4 * count + 2);
		}

		/// <summary>
		/// Inverse of getCenterX, turning an X back into a fractional slot index for count
		/// characters; 3/10 of the width with count 2 gives 1 again.
		/// </summary>
		float getCharIndex(float curx, int count)
		{
			return ((curx / NovelUtil.base_resolution_x) * (4 * count + 2) + 1.0f) / 4.0f;
		}

		// パース効果込みで、中央で見たときの任意の高さの中央Xを返す
		public float getAlignedX(CharData charadata)
		{
			if (charadata == null)
			{
				return 0.0f;
			}

			// Pinned characters keep the X they last reached instead of following the slot layout.
			if (charadata.Pinned)
			{ 
				return charadata.LastposX.Vector.x;
			}

			List<CharData> dispchars = getDispChars();
			float idx = charadata.PosOrder;
			// Shifts the slot centre so screen centre is 0, truncates only that part to an int,
			// then adds the base pose's InitPos.x; with a width of 1000, two characters and
			// PosOrder 1 this is 300 - 500 = -200 plus InitPos.x. Needs a "base" entry in
			// pose_data.
			return (int)(getCenterX(idx, dispchars.Count) - NovelUtil.base_resolution_x / 2.0f) + charadata.pose_data["base"].InitPos.x;
		}

		public float getAlignedY(CharData charadata)
		{
			if (charadata == null)
			{
				return 0.0f;
			}

			// Vertical placement ignores the slot layout and comes only from the base pose.
			return charadata.pose_data["base"].InitPos.y;
		}

		/// <summary>
		/// 現在ディスプレイ上に表示されているキャラクターのリストを返す。
		/// </summary>
		public List<CharData> getDispChars()
		{
			// Includes every character whose LayerID is 0 or more, in dictionary enumeration order
			// rather than PosOrder order.
			List<CharData> result = new List<CharData>();
			foreach (KeyValuePair<string, CharData> pair in chars)
			{
				if (pair.Value.LayerID >= 0)
				{
					result.Add(pair.Value);
				}
			}

			return result;
		}

		internal void Serialize(BinarySerializer serializer)
		{
			List<CharData> dispchars = getDispChars();
			int count = dispchars.Count;

			// On save this writes the displayed count; on load it overwrites count with the stored
			// one, so the load loop runs over saved entries.
			serializer.Serialize(ref count);

			if (serializer.IsLoad)
			{
				// 1人分セーブデータを読み出す
				for(int i = 0; i < count; i++)
				{
					string Name = "";
					string Storage = "";
					string MotionName = "";
					int LayerID = 0;
					bool Fliplr = false;
					float PosOrder = 0.0f;
					float LastposX = 0.0f;
					Vector2 Relpos = new Vector2();
					Vector2 RelposOffsetTarget = new Vector2();
					Vector2 InitPosOffset = new Vector2();
					int Opacity = 0;
					Vector3 CeilColor = Vector3.one;
					Vector3 Gamma = Vector3.one;

					// Reads must follow exactly the order the save branch writes in, or every
					// later field shifts.
					serializer.Serialize(ref Name);
					serializer.Serialize(ref Storage);
					serializer.Serialize(ref MotionName);
					serializer.Serialize(ref LayerID);
					serializer.Serialize(ref Fliplr);
					serializer.Serialize(ref PosOrder);
					serializer.Serialize(ref LastposX);
					serializer.Serialize(ref Relpos);
					serializer.Serialize(ref RelposOffsetTarget);
					serializer.Serialize(ref InitPosOffset);
					serializer.Serialize(ref Opacity);
					// Older saves lack these two fields, so CeilColor and Gamma keep their
					// Vector3.one defaults, giving white and neutral gamma.
					if (serializer.VersionCode >= EventScriptSaveData.GAMEDATA_VER_DEV_04)
					{
						serializer.Serialize(ref CeilColor);
						serializer.Serialize(ref Gamma);
					}

					// Indexes chars directly, so each saved name must already have been added with
					// addChar before loading, or a KeyNotFoundException is thrown.
					chars[Name].Storage = Storage;
					chars[Name].LayerID = LayerID;
					chars[Name].Fliplr = Fliplr;
					chars[Name].MotionName = MotionName;
					chars[Name].MotionTime = 10000.0f; // モーション再生中断のためにこれまでの時間を10000とする
					chars[Name].PosOrder = PosOrder;
					chars[Name].LastposX.Vector = new Vector2(LastposX, 0.0f);
					chars[Name].Relpos = Relpos;
					// Zero duration with a null motion list applies the saved offset target at
					// once.
					chars[Name].SetRelPosOffset((int)RelposOffsetTarget.x, (int)RelposOffsetTarget.y, 0.0f, 1.0f, null);
					chars[Name].InitPosOffset = InitPosOffset;
					chars[Name].Opacity = Opacity;
					chars[Name].CeilColor = new Color(CeilColor.x, CeilColor.y, CeilColor.z);
					chars[Name].Gamma = Gamma;

					// ポーズセーブデータをロードする
					int PoseLen = 0;
					serializer.Serialize(ref PoseLen);
					for(int j = 0; j < PoseLen; j++)
					{
						string PoseName = "";
						Vector2 InitPos = new Vector2();
						Vector4 Coordinate = new Vector4();

						serializer.Serialize(ref PoseName);
						// InitPos is read only to advance the stream; only Coordinate is applied
						// to the pose.
						serializer.Serialize(ref InitPos);
						serializer.Serialize(ref Coordinate);

						if (!chars[Name].pose_data.ContainsKey(PoseName))
						{
							chars[Name].pose_data.Add(PoseName, new CharData.PoseData());
						}
						chars[Name].pose_data[PoseName].Coordinate = Coordinate;
					}
				}
			}
			else
			{
				// 1人分セーブデータを書き出す
				for (int i = 0; i < count; i++)
				{
					string Name = dispchars[i].Name;
					string Storage = dispchars[i].Storage;
					string MotionName = dispchars[i].MotionName;
					int LayerID = dispchars[i].LayerID;
					bool Fliplr = dispchars[i].Fliplr;
					float PosOrder = dispchars[i].PosOrder;
					// Saves the target of any running move rather than the current X, so loading
					// restores the end position.
					float LastposX = dispchars[i].LastposX.TargetVector.x;
					Vector2 Relpos = dispchars[i].Relpos;
					Vector2 RelposOffsetTarget = dispchars[i].RelposOffsetTarget;
					Vector2 InitPosOffset = dispchars[i].InitPosOffset;
					int Opacity = dispchars[i].Opacity;
					Vector3 CeilColor = new Vector3(dispchars[i].CeilColor.r, dispchars[i].CeilColor.g, dispchars[i].CeilColor.b);
					Vector3 Gamma = dispchars[i].Gamma;

					serializer.Serialize(ref Name);
					serializer.Serialize(ref Storage);
					serializer.Serialize(ref MotionName);
					serializer.Serialize(ref LayerID);
					serializer.Serialize(ref Fliplr);
					serializer.Serialize(ref PosOrder);
					serializer.Serialize(ref LastposX);
					serializer.Serialize(ref Relpos);
					serializer.Serialize(ref RelposOffsetTarget);
					serializer.Serialize(ref InitPosOffset);
					serializer.Serialize(ref Opacity);
					serializer.Serialize(ref CeilColor);
					serializer.Serialize(ref Gamma);

					// ポーズの数を記録する
					int PoseLen = chars[Name].pose_data.Count;
					serializer.Serialize(ref PoseLen);
					foreach (KeyValuePair<string, CharData.PoseData> pair in chars[Name].pose_data)
					{
						string PoseName = pair.Key;
						Vector2 InitPos = pair.Value.InitPos;
						Vector4 Coordinate = pair.Value.Coordinate;

						serializer.Serialize(ref PoseName);
						serializer.Serialize(ref InitPos);
						serializer.Serialize(ref Coordinate);
					}
				}
			}
		}

		// アライメント付き平行移動
		internal void AlignAnimation(CharData chara_data, int relx, float movetime, float alignaccel, Dictionary<string, LayerMotionData> motion_data_list)
		{
			// Moves the base X to the slot position and the relative offset to relx together, with
			// the same duration and acceleration.
			float hoffset = getAlignedX(chara_data);
			chara_data.LastposX.RequestMove(hoffset, 0.0f, movetime, alignaccel, false);

			chara_data.SetRelPosOffset(relx, 0.0f, movetime, alignaccel, motion_data_list);
		}

		public void setNewPosX(string name, string pos = "")
		{
			float newposval = 0.0f;
			CharData chara_data = getCharData(name);

			// リムーブ命令が出されていたら処理を終了
			if (chara_data.LayerID < 0)
			{
				return;
			}

			float curposval = chara_data.PosOrder;

			// そのままのポジションの指定だったら,postion記法の場合はしない
			if (pos == "" && curposval >= 0.0f)
			{
				return;
			}

			// 以下ポジションの指定
			if (pos == "left")
			{
				newposval = 0.0f;
			}
			else if (pos == "center")
			{
				List<CharData> dispchars = getDispChars();
				newposval = dispchars.Count / 2.0f;

				// 自身（キャラクター）は中央値に含められない。その調整
				if (1.0f <= curposval && curposval <= dispchars.Count / 2.0f)
				{
					newposval += 0.6f;
				}
			}
			else if (pos == "right" || pos=="")
			{
				// 場に出ていないキャラクターに対しては位置指定無しでは特に何もしない
				newposval = 255.0f;
			}
			// ここからはpositionタグの記法
			else
			{
				if(pos.IndexOf('/') != -1)
				{
					// Form "n/m" places the character at slot n of an imagined m-slot layout;
					// unparsable parts become 0.
					string[] posrel = pos.Split('/');

					// 現在の画面のキャラの数から、レイヤーポジションを計算する
					int max = getDispChars().Count;

					int posno;
					int.TryParse(posrel[0], out posno);
					
					int maxpos;
					int.TryParse(posrel[1], out maxpos);

					// レイヤー単位での中心座標を算出する
					float curx = getCenterX(posno, maxpos);

					// 1オリジンのレイヤーインデックスに変換する
					chara_data.PosOrder = getCharIndex(curx, max);
					sortByPosOrder();
					newposval = chara_data.PosOrder;

					// 実際の中心座標を算出する
					float newx = getCenterX(newposval, max);

					// 合わせて、相対座標の修正を行う
					Vector2 relpos = chara_data.Relpos;
					relpos.x = (int)(curx - newx);
					chara_data.Relpos = relpos;
					return;
				}
				// A plain number is used as the order directly; anything else goes to the right
				// end.
				if (!float.TryParse(pos, out newposval))
				{
					newposval = 255.0f;
				}
			}

			chara_data.PosOrder = newposval;
			sortByPosOrder();
		}

		public void sortByPosOrder()
		{
			List<CharData> dispchars = getDispChars();

			// Orders within 0.001 compare equal, and List.Sort is not stable, so tied characters
			// may end up in either order.
			dispchars.Sort(delegate (CharData lhs, CharData rhs)
			{
				if (lhs.PosOrder - rhs.PosOrder > 0.001f)
				{
					return 1;
				}
				if (lhs.PosOrder - rhs.PosOrder < -0.001f)
				{
					return -1;
				}
				return 0;
			});

			// Renumbering to 1..n lets keyword placements such as 0, n/2 and 255 compare against
			// whole numbers.
			for (int i = 0; i < dispchars.Count; i++)
			{
				dispchars[i].PosOrder = i + 1;
			}
		}
	}
}
