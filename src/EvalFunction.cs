/*
 * Evaluates script text against a dictionary of named integer variables: EvalInt returns a number,
 * EvalBoolean a truth value, and EvalSubstitute stores a result in a variable. Each evaluator
 * strips spaces and replaces bracketed parts with their value, computed by EvalSub and spliced
 * back in as text. It then splits the text at the lowest-priority operators found by FindOperators
 * and recurses on the pieces. Integers and booleans mix freely: 0 is false and any other value is
 * true.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

class EvalFunction {
	//===========================================
	// この部分から下が計算式を計算する部分
	//===========================================
	/// <summary>
	/// 計算式を文字列で指定する
	/// 利用可能な演算子は (+-*/)
	/// ()が含まれている時はそこから再起処理する
	///
	/// 変数を使う時は第二引数にディクショナリを渡す
	/// intでは返り値が文字列に戻るから文字列比較には注意
	/// </summary>
	/// <param name="exp">計算式を表す文字列</param>
	/// <param name="value_list">変数を格納したディクショナリ</param>
	/// <returns></returns>
	private static string EvalSub(string exp, ref Dictionary<string, int> value_list)
	{
		if (exp.IndexOf("(") != -1) {
			//計算式に括弧が入っている場合は先にその部分を計算して文字列に混ぜてから計算する
			string bracket_exp = exp.Substring(exp.IndexOf("("), exp.IndexOf(")"));
			exp = exp.Replace(bracket_exp, EvalSub(bracket_exp, ref value_list));
		}

		//boolの演算か
		if (exp.IndexOf("<") != -1 || exp.IndexOf(">") != -1 || exp.IndexOf("==") != -1 || exp.IndexOf("!=") != -1) {
			// bool.ToString gives True or False, which EvalInt reads back as 1 or 0, so a
			// comparison in brackets can feed arithmetic: "(a>1)+2" gives 3 when a is 5.
			return EvalBoolean(exp, ref value_list).ToString();
		}

		//intの演算
		return EvalInt(exp, ref value_list).ToString();
	}

	/// <summary>
	/// 演算子が互いに絡まないように演算子リストを整理する
	/// 同時に式を演算子ごとに切り分ける
	/// </summary>
	/// <returns>OperatorInfoのリスト</returns>
	/// <param name="exp">計算式を表す文字列</param>
	/// <param name="operators">演算子を表す文字列</param>
	private static List<OperatorInfo> FindOperators(string exp, params string[] operators)
	{
		List<OperatorInfo> find_operator_list = new List<OperatorInfo>();
		List<string> operators_list = new List<string>(operators);

		//演算子が含まれる数だけFindOperatorInfoを作成
		foreach (string ope in operators) {
			int i = 0;
			while (true) {
				// The search resumes just past each match, so an operator never overlaps itself:
				// "==" in "a===b" is found once, at 1.
				int index = exp.IndexOf(ope, i);
				if (index==-1) {
					break;
				}
				find_operator_list.Add(new OperatorInfo(ope, index));
				i = index + ope.Length;
			}
		}

		//演算子のリストを演算子リツト順(未定義の演算子は最後に来るようにソート)
		find_operator_list.Sort(delegate(OperatorInfo a, OperatorInfo b) {
			// Sorts by position, and breaks ties by the operator's place in the argument list. In
			// "a>=3", ">=" has key 1*100+1 and ">" has key 1*100+3, so ">=" comes first.
			return a.start_index * 100 + operators_list.IndexOf(a.operator_str) - (b.start_index * 100 + operators_list.IndexOf(b.operator_str));
		});
		//演算子が互いに絡まっていた場合は演算子リスト順で消す
		for (int index = 0; index < find_operator_list.Count; index++) {
			// An operator that starts inside the previous operator's span is dropped, which
			// removes the ">" inside ">=".
			if (index!=find_operator_list.Count-1 && find_operator_list[index+1].StartIndex < find_operator_list[index].EndIndex) {
				find_operator_list.RemoveAt(index+1);
			}
		}

		//OperatorInfoごとの式を切り出して登録
		for (int index = 0; index < find_operator_list.Count; index++) {
			// Each operand runs from the end of one operator to the start of the next, so "1+2-3"
			// gives "+" with "2" and "-" with "3". The caller reads the text before the first
			// operator through StartIndex.
			if (index != find_operator_list.Count - 1) find_operator_list[index].block_str = exp.Substring(find_operator_list[index].EndIndex, find_operator_list[index + 1].StartIndex - find_operator_list[index].EndIndex);
			else find_operator_list[index].block_str = exp.Substring(find_operator_list[index].EndIndex);
		}

		return find_operator_list;
	}

	/// <summary>
	/// 演算子ごとの情報を扱うクラス
	/// </summary>
	private class OperatorInfo {
		public string operator_str;
		public string block_str;
		public int start_index;
		public OperatorInfo(string operator_str, int start_index) {
			this.operator_str = operator_str;
			this.start_index = start_index;
		}
		public int StartIndex { get { return start_index; } }
		/// <summary>
		/// EndIndex is the first position after the operator, where its operand begins.
		/// </summary>
		public int EndIndex { get { return start_index + operator_str.Length; } }
	}


	//===========================================
	// これから下が外から呼んでる計算式を計算・代入する部分
	//===========================================

	/// <summary>
	/// 計算式を文字列で指定する
	/// 戻り値はbool
	/// 利用可能な演算子は () &&  ||  ! >  <  ==(, >=, <=) == !=
	/// "A > B && true"では(A > B) && trueのように演算子のじゃんべんはシンプルなルール 
	/// 
	/// 変数を使う時は第二引数にディクショナリを渡す
	/// </summary>
	/// <returns>The boolean.</returns>
	/// <param name="exp">Exp.</param>
	/// <param name="value_list">Value list.</param>
	public static bool EvalBoolean(string exp, ref Dictionary<string, int> value_list) {
		//空白は削除して判定
		exp = exp.Replace(" ","");

		//字句の中から括弧を探して計算
		while (exp.IndexOf("(") != -1) {
			// Evaluates the text between the last "(" and the first ")" after it, the innermost
			// pair, and replaces the bracketed copy with its value, so "(a+1)>2" with a = 4
			// becomes "5>2".
			string block_str = exp.Substring(exp.LastIndexOf("(") + 1, exp.IndexOf(")", exp.LastIndexOf("(")) - exp.LastIndexOf("(") - 1);
			exp = exp.Replace("(" + block_str + ")", EvalSub(block_str, ref value_list));
		}

		//||や&&を含んでいる場合
		if (exp.IndexOf ("||") != -1 || exp.IndexOf ("&&") != -1) {
			List<OperatorInfo> operator_info_array = FindOperators (exp, "||", "&&");

			// The terms are folded in from left to right, and neither operator takes priority, so
			// "A||B&&C" means (A||B)&&C. Short-circuiting skips any term whose value can no longer
			// change the result.
			bool result=EvalBoolean(exp.Substring(0,operator_info_array[0].StartIndex),ref value_list);

			foreach (OperatorInfo ope in operator_info_array) {
				if (ope.operator_str == "||") result = result || EvalBoolean(ope.block_str, ref value_list);
				else if (ope.operator_str == "&&") result = result && EvalBoolean(ope.block_str, ref value_list);
			}

			return result;
		}

		///比較演算子を含んでいる場合は左から計算
		if (exp.IndexOf("<") != -1 || exp.IndexOf(">") != -1 || exp.IndexOf("==")!=-1 || exp.IndexOf(">=") != -1 || exp.IndexOf("<=") != -1 || exp.IndexOf("!=") != -1) {
			// Only the first comparison counts: its right side runs up to the next comparison, so
			// "1<2<3" compares 1 with 2 and ignores the rest.
			List<OperatorInfo> operator_info_array=FindOperators(exp, "==", ">=", "<=", ">",  "<", "!=");
			int result = EvalInt(exp.Substring(0, operator_info_array[0].StartIndex), ref value_list);

			if (operator_info_array[0].operator_str == ">") {
				return result > EvalInt(operator_info_array[0].block_str, ref value_list);
			}
			if (operator_info_array[0].operator_str == "<") {
				return result < EvalInt(operator_info_array[0].block_str, ref value_list);
			}
			if (operator_info_array[0].operator_str == "==") {
				return result == EvalInt(operator_info_array[0].block_str, ref value_list);
			}
			if (operator_info_array[0].operator_str == ">=") {
				return result >= EvalInt(operator_info_array[0].block_str, ref value_list);
			}
			if (operator_info_array[0].operator_str == "<=") {
				return result <= EvalInt(operator_info_array[0].block_str, ref value_list);
			}
			if (operator_info_array[0].operator_str == "!=") {
				return !(result == EvalInt(operator_info_array[0].block_str, ref value_list));
			}
		}

		//計算式中に文字が含まれている場合に対応
		if (exp == "true" || exp == "TRUE" || exp == "True") {
			return true;
		}
		if (exp == "false" || exp == "FALSE" || exp == "False") {
			return false;
		}

		// A known variable is true when its value is non-zero. An unknown name logs a warning and
		// gives false.
		if (value_list.ContainsKey(exp)==true) {
			return value_list[exp] != 0;
		}

		Debug.LogWarning("不明な識別子です : "+exp);

		return false;
	}


	/// <summary>
	/// 計算式を文字列で指定する
	/// 戻り値はint
	/// 利用可能な演算子は+-*/
	/// 乗算除算が最優先
	/// 0と0以外値でboolを代用する
	/// 
	/// 変数を使う時は第二引数にディクショナリを渡す
	/// </summary>
	/// <returns>The int.</returns>
	/// <param name="exp">Exp.</param>
	public static int EvalInt(string exp, ref Dictionary<string, int> value_list) {
		//空白は削除して判定
		exp = exp.Replace(" ","");

		//字句の中から括弧を探して計算
		while (exp.IndexOf("(") != -1) {
			string block_str = exp.Substring(exp.LastIndexOf("(") + 1, exp.IndexOf(")", exp.LastIndexOf("(")) - exp.LastIndexOf("(") - 1);
			exp = exp.Replace("(" + block_str + ")", EvalSub(block_str, ref value_list));
		}
			
		//足し算引き算を含んでいる場合
		if (exp.IndexOf("+") != -1 || exp.IndexOf("-") != -1) {
			// Addition and subtraction are split first, so multiplication and division bind
			// tighter: "2+3*4" gives 2 plus 12, which is 14. In "-5" the empty left part falls
			// through to the warning and counts as 0, giving -5.
			List<OperatorInfo> operator_info_array=FindOperators(exp, "+", "-");
			int result = EvalInt(exp.Substring(0, operator_info_array[0].StartIndex), ref value_list);

			foreach (OperatorInfo ope in operator_info_array) {
				if (ope.operator_str == "+") result += EvalInt(ope.block_str, ref value_list);
				else if (ope.operator_str == "-") result -= EvalInt(ope.block_str, ref value_list);
			}

			return result;
		}

		//掛け算割り算を含んでいる場合
		if (exp.IndexOf("*") != -1 || exp.IndexOf("/") != -1) {
			List<OperatorInfo> operator_info_array=FindOperators(exp, "*", "/");

			int result = EvalInt(exp.Substring(0, operator_info_array[0].StartIndex), ref value_list);

			// Division is integer division, so "7/2" gives 3. A zero divisor throws
			// DivideByZeroException.
			foreach (OperatorInfo ope in operator_info_array) {
				if (ope.operator_str == "*") result *= EvalInt(ope.block_str, ref value_list);
				else if (ope.operator_str == "/") result /= EvalInt(ope.block_str, ref value_list);
			}

			return result;
		}

		//計算式中に数字か変数名が含まれる場合に対応
		int value = 0;
		if (int.TryParse(exp, out value)) {
			return value;
		}

		if (value_list.ContainsKey(exp)==true) {
			return value_list[exp];
		}

		if (exp == "true" || exp == "TRUE" || exp == "True") {
			return 1;
		}
		if (exp == "false" || exp == "FALSE" || exp == "False") {
			return 0;
		}

		//乱数使用の場合
		if(exp.IndexOf("RANDOM") == 0)
		{
			// "RANDOM6" draws from 0 to 5, because integer Random.Range excludes its upper bound.
			// A suffix that is not a number makes int.Parse throw.
			return UnityEngine.Random.Range(0, int.Parse(exp.Substring(6)));
		}
		
		Debug.LogWarning ("不明な識別子です. : " + exp);

		return 0;
	}


	/// <summary>
	/// variableを式exepに合わせて変化させる
	/// </summary>
	/// <param name="exp"></param>
	public static void EvalSubstitute(string exp, ref Dictionary<string, int> value_list, Action<string, int> on_changed = null)
	{
		//空白は削除して判定
		exp = exp.Replace(" ", "");

		//=が含まれていたらそれを起点に計算
		if (exp.IndexOf("=") != -1) {
			// Only the first "=" splits the target from the value, so "flag=a==3" stores the
			// result of "a==3" in flag.
			List<OperatorInfo> operator_info_array = FindOperators (exp, "=");

			string left_str = exp.Substring(0, operator_info_array[0].StartIndex);

			int right_val = 0;
			// This test scans the whole text. When it matches, the value is stored as 1 or 0.
			if (exp.IndexOf("<") != -1 || exp.IndexOf(">") != -1 || exp.IndexOf("==") != -1 || exp.IndexOf("!=") != -1) {
				right_val = EvalBoolean (exp.Substring (operator_info_array [0].EndIndex), ref value_list) ? 1 : 0;
			} else {
				right_val = EvalInt (exp.Substring (operator_info_array [0].EndIndex), ref value_list);
			}

			// Adds the variable or overwrites it. Text without "=" changes nothing.
			value_list [left_str] = right_val;

			// 変数値が変更された時のコールバックを呼ぶ
			if (on_changed != null)
				on_changed (left_str, right_val);
			return;
		}
	}
}
