/*
 * A singleton that runs one timed shake for all registered QuakeControl objects, keyed by
 * GameObject instance ID. Play sets the length, the amplitudes and random speeds; each Update
 * counts the time down and sends every control the offsets sin(speed × remaining time) ×
 * amplitude.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuakeControlManager : SingletonMonoBehaviour<QuakeControlManager>
{
	private Dictionary<int, QuakeControl> quake_control_list_ = new Dictionary<int, QuakeControl>();

	public float vmax_ = 50f;	// 最大値（±）
	public float hmax_ = 50f;	// 最大値（±）
	public float vfreq = 50f;		// 振動スピード 
	public float hfreq = 60f;		// 振動スピード 

	public float time_ = 0.0f;	// 残り時間

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// 　sin(時間x振動スピード)x最大値
		if ( time_ <= 0.0f ) return;
		// Clamped at 0, so the last shaking frame computes sin(0) = 0 and the controls return to
		// their starting positions.
		time_ = Mathf.Max(0, time_ - Time.deltaTime);	// 全体に寄与するので全体のデルタタイムでOK

		// Speeds are kept at 1 or more even when set to a lower value in the inspector.
		vfreq = Mathf.Max(1f, vfreq);
		hfreq = Mathf.Max(1f, hfreq);

		// E.g. speed 70, 0.5 s left and amplitude 50 give sin(35) × 50.
		float vcurrent = Mathf.Sin(vfreq * time_) * vmax_;
		float hcurrent = Mathf.Sin(hfreq * time_) * hmax_;
		

		foreach( var element in quake_control_list_ )
		{
			element.Value.SetOffset(vcurrent, hcurrent);
		}
	}

	internal void UnRegister(QuakeControl obj)
	{
		quake_control_list_.Remove(obj.gameObject.GetInstanceID());
	}

	internal void Register(QuakeControl obj)
	{
		// Dictionary.Add throws on a key that already exists, so a second QuakeControl on the same
		// GameObject fails to register.
		quake_control_list_.Add(obj.gameObject.GetInstanceID(), obj);
	}

	internal void Play(float time, float vmax, float hmax)
	{
		time_ = time;
		vmax_ = vmax;
		hmax_ = hmax;

		// 振動スピードをchaosに変更
		vfreq = UnityEngine.Random.Range(60f, 85f);
		hfreq = UnityEngine.Random.Range(60f, 85f);
	}
}
