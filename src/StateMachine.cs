/*
 * Runs states keyed by T for a parent MonoBehaviour, and each state holds an optional enter
 * coroutine plus update and exit actions. SetNextState only records the target. The owner's
 * per-frame Update then applies it, calling the old state's exit and the new state's enter before
 * it ticks the current update. A state's update action is held back until its enter coroutine has
 * fully finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StateMachine<T> {
	//マルチタスク許容コールバック
	public delegate IEnumerator CoroutineAction();

	//内部のState構造体
	class State {
		readonly CoroutineAction mEnterAct;
		readonly Action mUpdateAct;
		readonly Action mExitAct;
		Coroutine mCoroutine = null;

		//親となるMonoBehaviour
		MonoBehaviour mParent;

		//Enter()コールルーチン中かを示すフラグ
		bool mIsCoroutineExec = false;

		public State(MonoBehaviour obj, CoroutineAction enterAct = null, Action updateAct = null, Action exitAct = null) {
			mParent = obj;
			mEnterAct = enterAct;
			// Missing update or exit actions become empty lambdas so Update and Exit need no null
			// checks.
			mUpdateAct = updateAct ?? (() => { });
			mExitAct = exitAct ?? (() => { });
		}

		//Enter中
		IEnumerator CallEnterCoroutine() {
			//Enterコルーチン開始
			mIsCoroutineExec = true;
			// Waiting on the nested coroutine keeps mIsCoroutineExec true until the whole enter
			// sequence completes.
			yield return mParent.StartCoroutine(mEnterAct());

			//Enterコルーチン完了、Updateへ遷移
			mIsCoroutineExec = false;

			yield return null;
		}


		//State.Enter()
		public void Enter() {
			if (mEnterAct != null) {
				//Enterデリゲートの呼び出し
				mCoroutine = mParent.StartCoroutine(CallEnterCoroutine());
			} else {
				mCoroutine = null;
			}
		}


		//State.Update()
		public void Update() {
			//Enter時のイテレーター処理が終わっている時
			if (!mIsCoroutineExec) {
				mUpdateAct();
			}
		}

		//State.Exit()
		public void Exit() {
			// Stopping the wrapper keeps an unfinished enter from clearing the flag of a later Enter;
			// the enter coroutine itself runs on, as enters that set the next state and go on expect.
			if (mCoroutine != null) mParent.StopCoroutine(mCoroutine);
			mExitAct();
		}
	}



	//現在のState
	State mCurrentState;

	//未反映のState
	State mNextState;

	//State管理辞書
	Dictionary<T, State> mStateTable = new Dictionary<T, State>();

	//親となるMonoBehaviour
	MonoBehaviour mParent;

	//同じStateへ遷移するのを許可するかどうか
	bool mEnableTransiteToSameState = false;

	//コンストラクタ
	public StateMachine(MonoBehaviour obj) {
		mParent = obj;
	}

	//Stateの登録
	public void Add(T key, CoroutineAction enterAct = null, Action updateAct = null, Action exitAct = null) {
		mStateTable.Add(key, new State(mParent, enterAct, updateAct, exitAct));
	}

	//State変化
	void SetState(State state) {
		// Asking for the current state again is ignored unless same-state transitions are enabled;
		// when they are, the state exits and re-enters.
		if (mCurrentState != state || mEnableTransiteToSameState) {
			if (mCurrentState != null) mCurrentState.Exit();	//現在のStateのExit()関数を呼ぶ
			mCurrentState = state;								//Stateを変更し
			mCurrentState.Enter();								//現在のStateのEnter()関数を呼ぶ
		}
	}

	//State遷移予約
	public void SetNextState(T key) {
		mNextState = mStateTable[key];
	}

	//State取得
	public T GetCurrentState() {
		State s = mCurrentState;

		// A pending move to a different state is reported as if it had already happened.
		if (mNextState != null) {
			if (mNextState != mCurrentState) s = mNextState;
		}

		foreach (var o in mStateTable) {
			if (o.Value == s) return o.Key;
		}

		// With nothing current or pending, this returns the first registered key; First throws on
		// an empty table.
		return mStateTable.First().Key;
	}

	//State変更時、同じタイプのStateへ遷移を許可するかどうか
	public void SetEnableTransiteToSameState(bool is_enable) {
		mEnableTransiteToSameState = is_enable;
	}

	//更新
	public void Update() {
		if (mNextState != null) {					//Stateの変更があるとき
			var s = mNextState;                     //Update前にNextStateがUpdateのターン中に上書きされる可能性があるため退避しておく。
			mNextState = null;							//次のStateをリセットし
			SetState(s);							    //Stateを変更
		}

		//Currentがnullならreturn
		if (mCurrentState == null) {
			return;
		}

		//現在のStateのUpdate
		mCurrentState.Update();
	}

	//Stateマシーンのクリア
	public void Clear() {
		mStateTable.Clear();
		mCurrentState = null;
		mNextState = null;
	}
}
