/*
 * Holds a piecewise path of target values at cumulative ticks and evaluates it at a given tick,
 * easing each segment by its own acceleration and repeating the whole path a set number of times.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyApplication.Event
{
	public class CharaInterpolation
	{
		class Vals
		{
			public float relval;
			public float reltick;
			public float accel;
		}

		List<Vals> vals_ = new List<Vals>();

		/// <summary>
		/// Tick is a duration added to the previous end tick: addPath(10, 100, 0) then addPath(20,
		/// 50, 0) stores end ticks 100 and 150.
		/// </summary>
		public void addPath(float relval, float tick, float accel)
		{
			float prevtick = 0.0f;
			if (vals_.Count > 0)
			{
				prevtick = vals_[vals_.Count - 1].reltick;
			}

			Vals val = new Vals();
			val.relval = relval;
			val.reltick = prevtick + tick;
			val.accel = accel;

			vals_.Add(val);
		}

		public float getLastRelVal()
		{
			if (vals_.Count == 0)
			{
				return 0.0f;
			}

			return vals_[vals_.Count - 1].relval;
		}

		public float getLastRelTick()
		{
			if (vals_.Count == 0)
			{
				return 0.0f;
			}

			return vals_[vals_.Count - 1].reltick;
		}

		/// <summary>
		/// Returns the first segment whose end tick is at or after reltick; negative ticks map to
		/// the first segment and ticks past the end to the last.
		/// </summary>
		int getCurrentIdx(float reltick)
		{
			if (reltick < 0)
			{
				return 0;
			}

			for (int i = 0; i < vals_.Count; i++)
			{
				if (reltick <= vals_[i].reltick)
				{
					return i;
				}
			}

			return vals_.Count - 1;
		}

		public float getCurrentRelVal(float reltick, int loop_num)
		{
			if (vals_.Count == 0)
			{
				return 0.0f;
			}

			// 0 means loop practically forever; otherwise the path plays loop_num times, then the
			// last value holds. With a length of 150 and reltick 400, loop_num 3 evaluates tick
			// 100, while loop_num 2 stops at 250 and returns the last value.
			if (loop_num == 0)
			{
				loop_num = 9999999;
			}
			while (reltick > getLastRelTick() && loop_num > 1)
			{
				loop_num--;
				reltick -= getLastRelTick();
			}
			if (reltick > getLastRelTick())
			{
				return getLastRelVal();
			}

			// 何番目の補間データかを決める
			int idx = getCurrentIdx(reltick);

            Vals valdata = vals_[idx];

            // 補間データにおいて、線形補間（と思われる）値を算出
            float tickwidth = valdata.reltick;
			float valwidth = valdata.relval;
			float pretickwidth = 0.0f;
			float preval = 0.0f;
			// The first segment starts from value 0 at tick 0.
			if (idx != 0)
			{
				pretickwidth = vals_[idx - 1].reltick;
				preval = vals_[idx - 1].relval;
				tickwidth -= pretickwidth;
				valwidth -= vals_[idx - 1].relval;
			}

			float ratio = tickwidth > 0.0f ? (reltick - pretickwidth) / tickwidth : 1.0f;

            // アクセル値を調べて、ratioの算出方式を変える
            if (valdata.accel > 0.0f)
            {
                ratio = Mathf.Pow(ratio, valdata.accel);
            }
            else if (valdata.accel < 0.0f)
            {
                ratio = 1.0f - ratio;
                ratio = Mathf.Pow(ratio, -valdata.accel);
                ratio = 1.0f - ratio;
            }

            // 線形補間された値を返す
            return ratio * valwidth + preval;
		}
	}
}
