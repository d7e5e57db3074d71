/*
 * Loads a CSV text asset into rows of strings when constructed. Commas inside double quotes are
 * kept as part of a field. Values are then read by row and column, as raw strings or as int or
 * bool.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class CsvParser{
	List<string[]> csv_data;

	public CsvParser(TextAsset csv_text_in){
		csv_data = new List<string[]>();
		StringReader reader = new StringReader ( csv_text_in.text );
		
		while(reader.Peek() > -1) {
			string line = reader.ReadLine();
			// Lines of zero or one character are skipped, so row numbers count only the lines that
			// were kept.
			if(line.Length <= 1)
				continue;

			//パース
			string[] subs = line.Split('"');
			bool in_quotes = false;
			line = "";
			for( var i = 0; i < subs.Length; i++ ){
				if( in_quotes )	subs[i] = subs[i].Replace(",", "[cmm]");
				in_quotes = !in_quotes;
				line += subs[i];
			}
			
			string[] strs	= line.Split(',');
			for( var k = 0; k < strs.Length; k++ )
			{
				// Text that literally contains [cmm] also turns into a comma here.
				strs[k] = strs[k].Replace("[cmm]", ",");
			}
			csv_data.Add(strs);
		}
	}

	public int getRowNum(){
		return csv_data.Count;
	}

	public int getColNum(){
		// Uses the first row, so it throws when no row was kept.
		return csv_data[0].Length;
	}

	public string getValue( int row, int col ){

		// A column beyond a short row returns an empty string, but an out-of-range row still
		// throws.
		if ( csv_data[row].Length <= col ){
			return "";
		}
		else{
			return csv_data[row][col];
		}
	}

	public int getValueAsInt( int row, int col ){
		// An empty cell gives 0. Any other text goes to int.Parse, which throws if the text is not
		// a number.
		if ( csv_data[row][col] == "" ){
			return 0;
		}
		else{
			return int.Parse( csv_data[row][col] );
		}
	}

	public bool getValueAsBool( int row, int col ){
		// Only the exact text "false" gives false. Every other value, including an empty cell,
		// gives true.
		if ( csv_data[row][col] == "false" ){
			return false;
		}else{
			return true;
		}
	}
}
