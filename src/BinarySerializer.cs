/*
 * Reads and writes a flat binary save format in one of three modes. Saving appends to an in-memory
 * byte list. Loading a virtual file reads through a MemoryStream. Loading from memory walks a byte
 * array with a running index. Each Serialize overload serves all three modes, checking
 * load_from_byte_array first and then is_load. Because field names and types are never stored,
 * loading must repeat the exact call sequence used for saving. Every stream starts with a string
 * and an int version code: BeginSave writes them and the BeginLoad methods read them back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;


public class BinarySerializer
{
	/// <summary>
	/// Output buffer for saving. Each write appends here and BeginSave clears it. 4 * 128 is only
	/// the starting capacity, and the list grows as needed.
	/// </summary>
	private List<byte> byte_array = new List<byte>(4 * 128);

	/// <summary>
	/// Set by BeginSave, or filled from the header by either BeginLoad path.
	/// </summary>
	private int version_code_;
	public bool IsLoad	{ get { return is_load; } }
	public int VersionCode	{ get { return version_code_; } }

	public string InfoString
	{
		get { return info_string_; }
		set
		{
			info_string_  = value;
		}
	}

	/// <summary> バイトデータからのセーブフラグ </summary>
	public bool LoadFromByteArray {
		get { return load_from_byte_array;	}
		set { load_from_byte_array = value; }
	}

	private System.IO.FileInfo fi;
	private System.IO.FileStream fs;

	/// <summary>
	/// Source for the virtual-file load path. BeginLoad(string) creates it and CloseFS closes it.
	/// </summary>
	private MemoryStream ms;

	private string filename_;
	private string info_string_;

	/// <summary>
	/// Chooses between reading and writing when load_from_byte_array is false. BeginSave and
	/// CloseFS clear it.
	/// </summary>
	private bool is_load;




	/// <summary> バイトデータからのセーブフラグ </summary>
	private bool load_from_byte_array;

	/// <summary> バイトデータ用カウンター </summary>
	private int read_byte_index;

	/// <summary> 読み込み用バイトデータ </summary>
	private byte[] read_bytes;


	FsSaveData save_manager;

	/*********************************************************************/
	/*! ストリームを閉じる
	 */
	/*********************************************************************/
	~BinarySerializer()
	{
		// The finalizer runs at a time the garbage collector picks, so EndLoad is the way to close
		// the stream promptly.
		CloseFS();
	}
	
	private void CloseFS()
	{
		is_load = false;
		if(ms != null)ms.Close();
	}

	/*********************************************************************/
	/*! @param		filename	ファイルパス
	 *  ロードの開始を宣言
	 */
	/*********************************************************************/
	public bool BeginLoad(string filename)
	{
		// These two are set before the lookup, so they stay set even when the method returns
		// false.
		is_load	= true;
		load_from_byte_array = false;
		filename_ = filename;

		byte[] file_bytes = null;

		if(! ConsoleSaveManager.GetVirtualFileData(filename, ref file_bytes))
			return false; // 仮想セーブデータの上限を超えていたら終了する。

		ms = new MemoryStream(file_bytes);

		/*! バージョンチェック */
		string version = "";
		// Reading the header moves the stream past it, so the caller's first Serialize reads the
		// first data field. The version string is read and then dropped.
		Serialize(ref version);
		Serialize(ref version_code_);

		return true;
	}

	/*********************************************************************/
	/*! @param		loadBytes	バイトデータ（コンバート済み）
	 *  ロードの開始を宣言
	 */
	/*********************************************************************/
	public bool BeginLoad(ref byte[] loadBytes)
	{
		is_load	= true;
		// The array reference is kept as it is, not copied, so any change the caller makes before
		// reading shows up in the loaded values.
		read_bytes = loadBytes;

		return BeginLoadFromMemory();
	}
	

	/*********************************************************************/
	/*! @brief	バイトデータからロードの開始を宣言
	 *  @return	ロードの成否
	 *  @param	なし
	 */
	/*********************************************************************/
	public bool BeginLoadFromMemory()
	{		
		is_load	= true;

		filename_ = "";
		load_from_byte_array = true;
		// Reading starts at offset 0 of read_bytes, so SetBytes or BeginLoad(ref byte[]) must
		// supply the array first. With a header written by BeginSave, the first data field is at
		// offset 15.
		read_byte_index = 0;

		/*! バージョンチェック */
		string version = "";
		Serialize(ref version);
		Serialize(ref version_code_);
 
		return true;
	}
	

	/*********************************************************************/
	/*! @brief	ロードの終了を宣言
	 *  @return	なし
	 *  @param	なし
	 */
	/*********************************************************************/
	public void EndLoad()
	{
		CloseFS();
	}

	
	/*********************************************************************/
	/*! @param		version_code		バージョン値
	 *  セーブの開始を宣言
	 */
	/*********************************************************************/
	public void BeginSave(int version_code)
	{
		this.version_code_ = version_code;

		/*! バージョン*/
		string version_string = "version";

		/*! セーブフラグオフ */
		is_load = false;
		load_from_byte_array = false;

		/*! 固定長バッファをクリア */
		byte_array.Clear();

		/*! シリアライズ */
		Serialize(ref version_string);
		// The header is an int 7, the seven UTF-8 bytes of "version", and then the 4-byte code, 15
		// bytes in all.
		Serialize(ref version_code);
	}


	/*********************************************************************/
	/*! @param		returnBytes		戻りデータ格納先
	 *  バイトデータに取った値をクローン
	 */
	/*********************************************************************/
	public void EndSave(out byte[] returnBytes)
	{
		// ToArray returns a new array, so later writes do not change returnBytes.
		returnBytes = byte_array.ToArray();
	}

	

	/*********************************************************************/
	/*! @return		バイトデータに取っている値
	 *  バイトデータ取得
	 */
	/*********************************************************************/
	public byte[] GetBytes()
	{
		return byte_array.ToArray();
	}

	public void SetBytes(byte[] bytes)
	{
		read_bytes = bytes;
	}


	/*********************************************************************/
	/*! @param		bytes	読み込んだデータを格納するバイトデータ
	 *  @param		offset	格納先オフセット
	 *  @param		size	サイズ
	 *  @return		なし
	 *  ストリームから読み込む
	 */
	/*********************************************************************/
	private void Read(byte[] bytes, int offset, long size)
	{
		// Uses ms, so it works only after BeginLoad(string) has succeeded.
		ms.Read(bytes, offset, (int)size);
	}



	/*********************************************************************/
	/*! @param	value		整数値
	 *  @return なし
	 *  シリアライズ（バイトデータから数値を取る or バイトデータに数値を格納する）
	 */
	/*********************************************************************/
	public void Serialize(ref int value)
	{
		/*! バイトデータから数値を取る */
		if (load_from_byte_array)
		{
			// BitConverter follows the machine's byte order. On a little-endian machine, 1 is
			// stored as 01 00 00 00.
			value = System.BitConverter.ToInt32(read_bytes, read_byte_index);
			read_byte_index += 4;
		}
		else
		{
			if (is_load)
			{
				byte[] bytes = new byte[4];
				Read(bytes, 0, 4);
				value = System.BitConverter.ToInt32(bytes, 0);
			}
			else
			{
				byte[] bytes = System.BitConverter.GetBytes(value);
				byte_array.AddRange(bytes);
			}
		}
	}
	
	
	
	/*********************************************************************/
	/*! @param	value	数値が格納されたリスト（クソ高い処理可能性あり。）
	 *  @return なし
	 *  シリアライズ 
	 */
	/*********************************************************************/
	public void Serialize(ref HashSet<int> value)
	{
		// Format is an int count followed by count ints packed by BlockCopy. For example, {3, 7}
		// takes 4 + 8 = 12 bytes.
		if (load_from_byte_array)
		{
			int count = 0;
			this.Serialize(ref count);
			
			byte[] bytes = new byte[ 4 * count ];
			int[]  keys = new int[count];

			Debug.Log ("bytes.Length = " + bytes.Length);

			// BlockCopy counts in bytes, so 4 * count bytes fill exactly count ints.
			System.Buffer.BlockCopy(read_bytes, read_byte_index, keys,0 , bytes.Length);


			read_byte_index += bytes.Length;

			// Clearing makes the loaded set replace the caller's contents, so value must not be
			// null.
			value.Clear();
			foreach(var key in keys)
			{
				value.Add( key );
			}

		}
		else if (is_load)
		{
			int count = 0;
			this.Serialize(ref count);
			
			byte[] bytes = new byte[ 4 * count ];
			int[]  keys = new int[count];

			this.Read(bytes, 0, 4 * count);
			
			System.Buffer.BlockCopy(bytes, 0, keys,0 , bytes.Length);

			value.Clear();
			foreach(var key in keys)
			{
				value.Add( key );
			}

		}
		else
		{
			int count =value.Count ;
			this.Serialize(ref count);


			int[]  keys = new int[ count ];


			// Ints are written in the set's enumeration order. Loading restores which ints are in
			// the set, not their order.
			value.CopyTo(keys);

			byte[] bytes = new byte[keys.Length * 4];


			System.Buffer.BlockCopy(keys, 0, bytes,0 , bytes.Length);

			Debug.Log ("bytes.Length = " + bytes.Length);
			byte_array.AddRange(bytes);
		}
	}
	
	
	
	/*********************************************************************/
	/*! @param	value	論理値
	 *  @return なし
	 *  シリアライズ
	 */
	/*********************************************************************/
	public void Serialize(ref bool value)
	{
		/*! バイトデータから数値を取る */
		if (load_from_byte_array)
		{
			// One byte per bool. ToBoolean treats any non-zero byte as true.
			value = System.BitConverter.ToBoolean(read_bytes, read_byte_index);
			read_byte_index += 1;
		}
		else
		{
			if (is_load)
			{
				byte[] bytes = new byte[1];
				Read(bytes, 0, 1);
				value = System.BitConverter.ToBoolean(bytes, 0);
			}
			else
			{
				byte[] bytes = System.BitConverter.GetBytes(value);
				byte_array.AddRange(bytes);
			}
		}
	}

	/// <summary>
	/// Stored as four 4-byte floats in x, y, z, w order. The fields are copied back only when
	/// IsLoad is true, which also holds in byte-array mode.
	/// </summary>
	public void Serialize( ref Vector4 value )
	{
		float x = value.x;
		float y = value.y;
		float z = value.z;
		float w = value.w;
		
		Serialize( ref x );
		Serialize( ref y );
		Serialize( ref z );
		Serialize( ref w );
		
		if( IsLoad )
		{
			value.Set( x, y, z, w );
		}
	}

	/// <summary>
	/// Two floats, 8 bytes, in x, y order.
	/// </summary>
	public void Serialize( ref Vector2 value )
	{
		float x = value.x;
		float y = value.y;
		
		Serialize( ref x );
		Serialize( ref y );
		
		if( IsLoad )
		{
			value.Set( x, y );
		}
	}

	/// <summary>
	/// Three floats, 12 bytes, in x, y, z order.
	/// </summary>
	public void Serialize( ref Vector3 value )
	{
		float x = value.x;
		float y = value.y;
		float z = value.z;
		
		Serialize( ref x );
		Serialize( ref y );
		Serialize( ref z );
		
		if( IsLoad )
		{
			value.Set( x, y, z );
		}
	}

	/*********************************************************************/
	/*! @param	value	浮動小数点型
	 *  @return	なし
	 *  シリアライズ
	 */
	/*********************************************************************/
	public void Serialize(ref float value)
	{
		/*! バイトデータから数値を取る */
		if (load_from_byte_array)
		{
			// A 4-byte IEEE single, in the same byte order as the int overload.
			value = System.BitConverter.ToSingle(read_bytes, read_byte_index);
			read_byte_index += 4;
		}
		else
		{
			if (is_load)
			{
				byte[] bytes = new byte[4];
				Read(bytes, 0, 4);
				value = System.BitConverter.ToSingle(bytes, 0);
			}
			else
			{
				byte[] bytes = System.BitConverter.GetBytes(value);
				byte_array.AddRange(bytes);
			}
		}
	}


	
	/*********************************************************************/
	/*! @param	value	文字列型
	 *  @return	なし
	 *  シリアライズ
	 */
	/*********************************************************************/
	public void Serialize(ref string value)
	{
		/*! バイトデータから数値を取る */
		if (load_from_byte_array)
		{
			// The int prefix counts UTF-8 bytes, not characters. For example, "é" is stored as
			// length 2 followed by two bytes.
			int length = 0;
			Serialize(ref length);

			value = System.Text.Encoding.UTF8.GetString(read_bytes, read_byte_index, length);
			read_byte_index += length;
		}
		else
		{
			if (is_load)
			{
				int length = 0;
				Serialize(ref length);

				byte[] bytes = new byte[length];
				Read(bytes, 0, length);

				value = System.Text.Encoding.UTF8.GetString(bytes, 0, length);
			}
			else
			{
				// A null string makes Encoding.GetBytes throw. An empty string writes only a zero
				// length.
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
				int length = bytes.Length;
				Serialize(ref length);

				byte_array.AddRange(bytes);
			}
		}
	}
}
