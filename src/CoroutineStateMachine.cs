/*
 * Runs state coroutines one after another. SetNextState stores a routine and, when
 * current_coroutine_ is null, starts it at once inside StateCoroutine. StateCoroutine waits for
 * that routine and then starts any routine set in the meantime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoroutineStateMachine : MonoBehaviour
{
	private IEnumerator current_coroutine_;
	private IEnumerator next_coroutine_;

	protected void SetNextState(IEnumerator routine)
	{
		next_coroutine_ = routine;
		if(current_coroutine_ == null)
		{
			current_coroutine_ = routine;
			next_coroutine_ = null;
			StartCoroutine(this.StateCoroutine(routine));
		}
	}
	
	protected bool IsNextStateSetted()
	{
		return next_coroutine_ != null;
	}
	
	/// <summary>
	/// Waits for the routine, clears current_coroutine_, and then chains to next_coroutine_ if one
	/// is pending, clearing it as well.
	/// </summary>
	private IEnumerator StateCoroutine(IEnumerator routine)
	{
		yield return StartCoroutine(routine);
		
		current_coroutine_ = null;
		
		if(next_coroutine_ != null)
		{
			current_coroutine_ = next_coroutine_;
			next_coroutine_ = null;
			StartCoroutine(this.StateCoroutine(current_coroutine_));
		}
	}
}
