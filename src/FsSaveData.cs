/*
 * A singleton that offers file-style open, read, write and close calls, all of which have empty
 * bodies. IsExist always returns false, so callers always see that no save file exists.
 */
using UnityEngine;
using MyApplication;


public class FsSaveData : SingletonMonoBehaviour<FsSaveData>
{
    void Start()
    {
    }

    void Update()
    {
    }

    void OnDestroy()
    {
    }

    /**
     * @brief ファイルが存在するかを調べる
     */
    public bool IsExist(string filename)
    {
        return false;
    }

    /**
     * @brief 読み込むファイルを開く
     */
    public void OpenRead(string filename)
    {
    }


    /**
     * @brief 指定したサイズの読み込みを行う
     */
    public void Read(byte[] bytes, long size)
    {
    }

    /**
     * @brief 書き込むファイルを開く
     */
    public void OpenWrite(string filename)
    {
    }


    /**
     * @brief 領域を固定した書き込みを行う
     */
    public void Write(byte[] data, long size)
    {
    }

    /**
     * @brief ファイルを閉じる
     */
    public void Close()
    {
    }
}
