/*
 * Builds a 2D motion from two per-axis keyframe strings and samples it over time. Init parses the
 * X and Y strings into separate CharaInterpolation tracks and stores the loop counts. GetPosition,
 * GetLastPosition and GetLastTime then read those tracks, so Init must run first. Each axis uses
 * its own loop count unless that count is -1, in which case it uses the shared loop_.
 */
using UnityEngine;
using System;

namespace MyApplication.Event
{
    public class LayerMotionData
    {
        private CharaInterpolation locate_x_ = new CharaInterpolation();
        private CharaInterpolation locate_y_ = new CharaInterpolation();
        private Vector2 current_position;
        /// <summary>
        /// The loop fields use -1 to mean "not set": a per-axis value of -1 falls back to loop_.
        /// </summary>
        private string motion_name_ = "";
        private int loop_ = -1;
        private int loopX_ = -1;
        private int loopY_ = -1;

        public void Init(string name , string locate_x , string locate_y , int loop , int loopX , int loopY )
        {
            motion_name_ = name;
            Parse(ref locate_x_, locate_x);
            Parse(ref locate_y_, locate_y);
            loop_ = loop;
            loopX_ = loopX;
            loopY_ = loopY;

        }

        /// <summary>
        /// Each group is three comma-separated integers, and each parsed group is appended to the
        /// target track in order. For example "(0,1500,10),(30,2000,5)" splits on "),(" into two
        /// groups and calls addPath(0, 1.5f, 10) and then addPath(30, 2.0f, 5). The middle value is
        /// always divided by 1000.
        /// </summary>
        private void Parse(ref CharaInterpolation target , string data_str ) {
            string[] seps = new string[] { "),(" };
            foreach (string str in data_str.Split(seps, System.StringSplitOptions.RemoveEmptyEntries))
            {
                // Removing both brackets lets the first and last groups, which keep an outer
                // bracket after the split, parse the same way as the inner ones.
                string[] value = str.Replace("(", "").Replace(")", "").Split(',');
                try
                {
                    target.addPath(Int32.Parse(value[0]), Int32.Parse(value[1]) / 1000.0f, Int32.Parse(value[2]) );
                }
                catch ( System.FormatException )
                {
                    Debug.LogError("values[0]=" + value[0] + ">");
                    Debug.LogError("values[1]=" + value[1] + ">");
                    Debug.LogError("values[2]=" + value[2] + ">");
                }
            }
        }

        /// <summary>
        /// Each axis is sampled on its own with its chosen loop count, so X and Y can repeat at
        /// different rates. The shared current_position field is overwritten and returned on every
        /// call.
        /// </summary>
        public Vector2 GetPosition( float time_elapsed )
        {
            current_position.x = locate_x_.getCurrentRelVal(time_elapsed, (loopX_!=-1) ? loopX_ : loop_);
            current_position.y = locate_y_.getCurrentRelVal(time_elapsed, (loopY_!=-1) ? loopY_ : loop_);
            return current_position;
        }

        /// <summary>
        /// この移動の最終位置を返す
        /// </summary>
        /// <returns></returns>
        internal Vector2 GetLastPosition()
        {
            Vector2 result = new Vector2();
            result.x = locate_x_.getLastRelVal();
            result.y = locate_y_.getLastRelVal();
            return result;

        }

        /// <summary>
        /// この移動の最終時間を返す
        /// ループ数が0の場合は時刻が発散するので秒数を1億にする
        /// </summary>
        /// <returns></returns>
        internal float GetLastTime() {
            // Example: with loopX_ = 2, loopY_ = -1 and loop_ = 3, X uses 2 and Y uses 3.
            int loopX = loopX_ != -1 ? loopX_ : loop_;
            int loopY = loopY_ != -1 ? loopY_ : loop_;
            if (loopX == 0 || loopY == 0)
            {
                return 100000000f;
            }

            // A negative count remaining here, meaning both the axis value and loop_ are -1,
            // counts as a single pass.
            if (loopX < 0)
                loopX = 1;
            if (loopY < 0)
                loopY = 1;

            // Example: an X track ending at tick 60 with loopX 2 gives 120, and a Y track ending
            // at 100 with loopY 1 gives 100, so the result is 120.
            return Mathf.Max(locate_x_.getLastRelTick() * loopX, locate_y_.getLastRelTick() * loopY);
        }
    }
}
