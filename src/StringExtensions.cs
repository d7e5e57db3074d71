/*
 * Counts non-overlapping occurrences of each given string in self and sums them, so "aaaa" with
 * "aa" gives 2.
 */
using UnityEngine;

public static class StringExtensions
{
	/// <summary>
	/// 指定された配列内の文字列が出現する回数をカウントする
	/// </summary>
	public static int CountOf( this string self, params string[] strArray )
	{
		int count=0;
		foreach ( string s in strArray ) {
			int p = self.IndexOf( s, 0 );
			while (p != -1) {	//見つからなかった場合は、-1がかえる。
				count++;
				p = self.IndexOf(s, p + s.Length);
			}
		}
		return count;
	}

}
