/*
 * Gives each subclass T one shared static instance. Awake claims the slot for the first component
 * and marks it DontDestroyOnLoad, later duplicates destroy themselves, and Instance searches the
 * scene only while the slot is empty.
 */
using UnityEngine;

/// <summary>
/// シングルトンな基底クラス.
/// どの継承先のクラスも同じインスタンスを参照する.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour
	where T : SingletonMonoBehaviour<T>
{
	/// <summary>同じ型の中で共有されるインスタンス</summary>
	protected static T instance;
	
	/// <summary>委譲プロパティ</summary>
	public static T Instance {
		get {
			// FindObjectOfTypeは重い処理なので
			// nullの場合のみ行われるようにする
			if (instance == null) {
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null) {
					Debug.LogWarning(typeof(T) + "is nothing");
				}
			}
			
			return instance;
		}
	}
	
	/// <summary>Awake時にインスタンス設定を行う。継承先でオーバーライドした場合は基底クラスのこの関数を必ず呼ぶこと。</summary>
	protected virtual void Awake() {
		// 他のゲームオブジェクトにアタッチされているか調べる.
		// アタッチされている場合は破棄する.
		if (CheckInstance()) {
			// 確認完了時にシーン遷移してもオブジェクトが消えないようにする
			DontDestroyOnLoad(this);
		}
	}
	
	protected bool CheckInstance() {
		if (instance == null) {
			instance = (T)this;
			return true;
		} else if (Instance == this) {
			return true;
		}
		// Destroy(this) removes only this component, not the GameObject it sits on.
		Destroy(this);
		return false;
	}
}
