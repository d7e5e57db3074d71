/*
 * Reads the assigned text asset line by line once in Awake and builds the name-to-body dictionary
 * that getMacroList returns. A line starting with "#macro" opens a macro, and lines up to the next
 * "#endmacro" become its body. Only one macro can be open at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

//マクロの一覧を記憶して管理するクラス

namespace GarviRia.Event
{
	public class MacroCommonManager : SingletonMonoBehaviour<MacroCommonManager> {
		
		//マクロ共通ファイルのロード
		public TextAsset macro_common_text;
		
		protected override void Awake()
		{
			base.Awake();
			
			//共通ファイルのタグを解析し、辞書登録
			
			//一行ずつ読み込む
			StringReader sr = new StringReader(macro_common_text.text);
			
			//現状、macroネスト対応していないので　1つ
			string macroname = "";
			
			while(sr.Peek() > -1)
			{
				string line = sr.ReadLine();
				
				if(macroname != "")
				{
					if(line.IndexOf ("#endmacro") == 0)
					{
						macroname = "";
					}
					else
					{
						// Lines are joined with no separator, so a body of "a" and "b" is stored
						// as "ab".
						macro_list_[macroname] += line;
					}
				}
				else if(line.IndexOf ("#macro") == 0)
				{
					//コメントを除く
					int ci = line.IndexOf ("//");
					if(ci != -1)
					{
						line = line.Substring (0 , ci);
					}
					
					// Drops the seven characters of "#macro" plus the one after it, then all
					// spaces. For example, "#macro foo // note" becomes "foo". A repeated name
					// resets its body to empty.
					macroname = line.Remove(0,7);
					
					//半角スペースを除く
					macroname = macroname.Replace(" ","");
					
					//マクロを格納
					macro_list_[macroname] = "";
				}
				
			}
			
			
			
		}
		
		public Dictionary<string,string> getMacroList()
		{
			return macro_list_;
		}
		
		private Dictionary<string, string> macro_list_ = new Dictionary<string, string>() ;

	}

}
