/*
 * Holds one character's on-screen placement state and animates it over time. Positions are kept in
 * InterpVector instances, each of which snaps or glides a 2D value from a start point to a target
 * through one CharaInterpolation curve per axis, and reports through Update whether it is still
 * moving. CharData adds a relative offset (relpos) to a last-position vector to get the target of
 * the displayed position (disp_pos), and recomputes that target whenever the offset changes. Named
 * motions play on top of this, and their end offset is folded into relpos when they finish or are
 * cut short. The caller must invoke Update every frame with the motion table so that moves advance
 * and finished motions get stopped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyApplication.Event
{

    public class CharData
    {
        /// <summary>
        /// Per-pose data: an animated initial position plus the box coordinates stored alongside
        /// it.
        /// </summary>
        public class PoseData
        {
            public Vector2 InitPos
            {
                get { return initpos.Vector; }
                // Assigning through the setter snaps the position at once and cancels any move in
                // progress, because InterpVector.Vector resets the target and move time too.
                set { initpos.Vector = value; }
            }
            internal InterpVector interpVector { get { return initpos; } }
            private InterpVector initpos = new InterpVector();

            private Vector4 coordinate; //ボックスの切り出し位置
            public Vector4 Coordinate { get { return coordinate; } set { coordinate = value; } }

            /// <summary>
            /// Glides InitPos to (x, y) over movetime; see InterpVector.RequestMove for how the
            /// start point is picked.
            /// </summary>
            public void RequestMoveInitPos(float x, float y, float movetime, float alignaccel) { initpos.RequestMove(x, y, movetime, alignaccel); }
            public bool Update(float deltaTime) { return initpos.Update(deltaTime); }
        }


        /// <summary>
        /// A 2D value that moves from its current point to a target over a set time, sampled from
        /// one interpolation curve per axis.
        /// </summary>
        public class InterpVector
        {
            public Vector2 Vector
            {
                get { return vector_; }
                // Setting the value directly makes it both current and target with zero move time,
                // so Update stops reporting motion and a later RequestMove without a reset starts
                // from here.
                set
                {
                    vector_ = value;
                    elapsed_time_ = 0.0f;
                    vector_target_ = value;
                    movetime_ = 0.0f;
                }
            }

            public Vector2 TargetVector { get { return vector_target_; } }

            private Vector2 vector_;
            private Vector2 vector_target_;
            private CharaInterpolation  interp_x_;
            private CharaInterpolation  interp_y_;
            private float       elapsed_time_;
            private float       movetime_;
            /// <summary>
            /// Number of Update calls still to skip after a RequestMove.
            /// </summary>
            private int         ignore_frame_;
            /// <summary>
            /// True until the first RequestMove and again after Reset; while set, the next move
            /// jumps straight to its target.
            /// </summary>
            private bool        reset_flag_ = true;

            /// <summary>
            /// The start point of each new curve depends on state. After construction or Reset it
            /// is the requested point itself. With pos_continue_flag it is the current, possibly
            /// mid-move, value. Otherwise the value first snaps to the previous target, so an
            /// unfinished move is completed instantly before the new one begins.
            /// </summary>
            public void RequestMove(float x, float y, float movetime, float alignaccel, bool pos_continue_flag = false)
            {
                // Fresh curves replace the old ones, so any earlier move is discarded rather than
                // queued.
                interp_x_ = new CharaInterpolation();
                interp_y_ = new CharaInterpolation();

                if (reset_flag_)
                {
                    interp_x_.addPath(x, 0, 2.0f);
                    interp_y_.addPath(y, 0, 2.0f);
                }else if (pos_continue_flag)
                {
                    interp_x_.addPath(vector_.x, 0, 2.0f);
                    interp_y_.addPath(vector_.y, 0, 2.0f);
                }else
                {
                    vector_ = vector_target_;
                    interp_x_.addPath(vector_target_.x, 0, 2.0f);
                    interp_y_.addPath(vector_target_.y, 0, 2.0f);
                }

                vector_target_.Set(x, y);
                movetime_ = movetime;
                elapsed_time_ = 0.0f;
                // Each curve gets the start value with 0 and the target with movetime, and Update
                // later samples it at the elapsed time.
                interp_x_.addPath(vector_target_.x, movetime, alignaccel);
                interp_y_.addPath(vector_target_.y, movetime, alignaccel);

                // A near-zero move time, or a first move after a reset, applies the target
                // immediately.
                if (movetime < 0.00001f || reset_flag_)
                {
                    vector_ = vector_target_;
                }

                // The next three Update calls return false and leave the value untouched before
                // interpolation begins.
                ignore_frame_ = 3;
                reset_flag_ = false;
            }

            /// <summary>
            /// Returns true on every frame that has an active move, including the frame that snaps
            /// to the target. Example with movetime 1.0 and deltatime 0.4: after the skipped
            /// frames, elapsed becomes 0.4 and then 0.8, each with a sampled value. On the next
            /// call 0.8 + 0.4 exceeds 1.0, so the value snaps to the target and movetime is
            /// cleared.
            /// </summary>
            public bool Update(float deltatime)
            {
                if (ignore_frame_ > 0)
                {
                    ignore_frame_--;
                    return false;
                }
                bool updating = false;

                if (movetime_ > 0.00001f)
                {
                    // Strictly greater: if the step would reach or pass movetime, the value lands
                    // on the target instead of sampling the curve.
                    if (movetime_ > elapsed_time_ + deltatime)
                    {
                        elapsed_time_ += deltatime;
                        vector_.x = interp_x_.getCurrentRelVal(elapsed_time_, 0);
                        vector_.y = interp_y_.getCurrentRelVal(elapsed_time_, 0);
                    }
                    else
                    {
                        vector_ = vector_target_;
                        movetime_ = 0.0f;
                    }
                    updating = true;
                }

                return updating;
            }

            internal bool isMoving()
            {
                return (movetime_ > 0.0f);
            }

            /// <summary>
            /// Shifts the current value and the target by the same amount, leaving the curves as
            /// they were.
            /// </summary>
            internal void AddOffset(float x, float y)
            {
                vector_.x += x;
                vector_.y += y;
                vector_target_.x += x;
                vector_target_.y += y;
            }

            /// <summary>
            /// Zeroes both the current value and the target and re-arms reset_flag_, so the next
            /// RequestMove places the value directly at its target.
            /// </summary>
            internal void Reset()
            {
                vector_.x = 0.0f;
                vector_.y = 0.0f;
                vector_target_.x = 0.0f;
                vector_target_.y = 0.0f;
                reset_flag_ = true;

            }
        }



        public string Name { get { return name; } }
        private string name = "";
        private bool   eternal;

        public string      Storage { get { return storage; } set { storage = value; } }
        private string storage = "";

        /// <summary>
        /// Defaults to -1 until assigned.
        /// </summary>
        public float       PosOrder { get { return pos_order; } set { pos_order = value; } }
        private float pos_order = -1;

        /// <summary>
        /// Poses keyed by name; SetRelPosOffset needs a "base" entry.
        /// </summary>
        public Dictionary<string, PoseData>      pose_data;

        public bool        Pinned { get { return pinned; } set { pinned = value; } }
        private bool pinned = false;
        public bool        Fliplr { get { return fliplr; } set { fliplr = value; } }
        private bool fliplr = false;
        public int         LayerID { get { return layer_id; } set { layer_id = value; } }
        private int layer_id = -1;

        /// <summary>
        /// The setter requests a move with zero time, which applies the new offset at once.
        /// </summary>
        public Vector2  Relpos { get { return relpos.Vector; } set { relpos.RequestMove(value.x, value.y, 0, 1); } }
        public Vector2  RelposOffsetTarget { get { return relpos.TargetVector; } }
        /// <summary>
        /// Relative offset that is added to last_pos_x to give the target of disp_pos.
        /// </summary>
        private InterpVector relpos = new InterpVector();
        private Vector2 initpos_offset = Vector2.zero;
        public Vector2  InitPosOffset { get { return initpos_offset; } set { initpos_offset = value; } }
        private int opacity;
        public int Opacity { get { return opacity; } set { opacity = value; } }
        public Color CeilColor { get { return ceilcolor; } set { ceilcolor = value; } }
        private Color ceilcolor = Color.white;
        public Vector3 Gamma { get { return gamma; } set { gamma = value; } }
        private Vector3 gamma = Vector3.one;

        /// <summary>
        /// First snaps relpos to its current target, which ends any running offset move at its end
        /// point. It then moves relpos to the new offset, corrected by the base pose and
        /// initpos_offset. Example: relx 100, rely 50, base InitPos.y 20 and initpos_offset (10, 5)
        /// give a target of (110, 35). The motion_data_list parameter is not read here.
        /// </summary>
        public void SetRelPosOffset(float relx, float rely, float movetime, float alignaccel, Dictionary<string, LayerMotionData> motion_data_list)
        {
            Vector2 last_diff = Vector2.zero;

            relpos.Vector = new Vector2(
                last_diff.x + relpos.TargetVector.x,
                last_diff.y + relpos.TargetVector.y
            );

            relpos.RequestMove(relx + initpos_offset.x, rely - pose_data["base"].InitPos.y + initpos_offset.y, movetime, alignaccel);

			// disp_pos must follow, because its target is derived from relpos.TargetVector.
			OnChangeDispPos(movetime, alignaccel);
        }

        public InterpVector LastposX { get { return last_pos_x; } }
        private InterpVector last_pos_x = new InterpVector();

        public InterpVector DispPos { get { return disp_pos; } }
        private InterpVector disp_pos = new InterpVector();

        /// <summary>
        /// Sets the disp_pos target to the last_pos_x target plus the relpos target.
        /// pos_continue_flag makes it glide on from wherever it is currently shown instead of
        /// jumping to its old target first.
        /// </summary>
        public void OnChangeDispPos(float movetime, float alignaccel)
        {
            string debug_target = "ディディエ";
            // For one fixed character name, writes the move time and both x targets to the Unity
            // log.
            if(Name == debug_target)
            {
                Debug.Log("movetime : " + movetime.ToString());
                Debug.Log("last_pos_x.TargetVector.x : " + last_pos_x.TargetVector.x.ToString());
                Debug.Log("relpos.TargetVector.x ; " + relpos.TargetVector.x.ToString());
                Debug.Log("======================================");
            }
            disp_pos.RequestMove(
                last_pos_x.TargetVector.x + relpos.TargetVector.x,
                last_pos_x.TargetVector.y + relpos.TargetVector.y,
                movetime, alignaccel, true);

        }

        public string MotionName { get { return motion_name; } set { motion_name = value; } }
        private string motion_name = "";
        public float MotionTime { get { return motion_time; } set { motion_time = value; } }
        private float motion_time = 0;

        public CharData(string newname, bool neweternal = false)
        {
            pose_data = new Dictionary<string, PoseData>();
            name = newname;
            eternal = neweternal;
        }

        internal void OnGUI()
        {

        }

        /// <summary>
        /// Advances relpos, LastposX, DispPos and every pose by Time.deltaTime rather than by a
        /// passed-in delta. Returns true if any of them moved or a motion is playing. The movetime
        /// and alignaccel arguments are only handed on to StopMotion.
        /// </summary>
        public bool Update(Dictionary<string, LayerMotionData> motion_data_list, float movetime, float alignaccel)
        {
            bool updating = false;
            if (relpos.Update(Time.deltaTime))
            {
                updating = true;
            }

            if(LastposX.Update(Time.deltaTime))
            {
                updating = true;
            }

            if (DispPos.Update(Time.deltaTime))
            {
                updating = true;
            }

            foreach (KeyValuePair<string, PoseData> kvp in pose_data)
            {
                if (kvp.Value.Update(Time.deltaTime))
                {
                    updating = true;
                }
            }

            // MotionName must be a key of motion_data_list. Once the motion time passes its last
            // key time, the motion is stopped with its final offset applied, and that frame still
            // counts as updating.
            if (MotionName != "")
            {
                MotionTime += Time.deltaTime;
                if (MotionTime > motion_data_list[MotionName].GetLastTime())
                {
                    StopMotion(true, motion_data_list, movetime, alignaccel);
                }
                updating = true;
            }

            return updating;
        }
        /// <summary>
        /// Checks only relpos and the pose positions; disp_pos, last_pos_x and playing motions are
        /// not included, and a playing motion is reported by IsMovingAnimation instead.
        /// </summary>
        public bool IsMoving()
        {
            if (relpos.isMoving()) return true;
            foreach (KeyValuePair<string, PoseData> kvp in pose_data)
            {
                if (kvp.Value.interpVector.isMoving()) return true;
            }
            return false;
        }
        public bool IsMovingAnimation()
        {
            return MotionName != "";
        }
        public bool isEternal()
        {
            return eternal;
        }
        /// <summary>
        /// Stopping first blends out any motion already playing, so its offset is kept before the
        /// new motion starts from time zero.
        /// </summary>
        internal void startMotion(string motion, Dictionary<string, LayerMotionData> motion_data_list, float movetime, float alignaccel)
        {
            StopMotion(false, motion_data_list, movetime, alignaccel);
            motion_name = motion;
            motion_time = 0.0f;
        }

        /// <summary>
        /// lastpos true means the motion ran to its end: its final position is added to relpos and
        /// disp_pos is retargeted with zero move time. Otherwise the motion was interrupted: relpos
        /// is placed at the motion's current sample plus the base offset, then glides to the
        /// motion's last position plus that offset. Example: base target (0, 0), sample (30, 0) and
        /// last position (50, 0) put relpos at (30, 0) and move it to (50, 0).
        /// </summary>
        internal void StopMotion(bool lastpos, Dictionary<string, LayerMotionData> motion_data_list, float movetime, float alignaccel)
        {
            // With no motion playing there is nothing to apply, and returning early also keeps the
            // lookups below from failing on the empty key.
            if (MotionName == "") return;

            Vector2 lastpos_vector = motion_data_list[MotionName].GetLastPosition();
            Vector2 motion_pos = motion_data_list[MotionName].GetPosition(MotionTime);

            if (lastpos)
            {
                relpos.AddOffset(lastpos_vector.x, lastpos_vector.y);
                OnChangeDispPos(0, alignaccel);
            }
            else
            {
                Vector2 target = relpos.TargetVector;
                relpos.Vector = motion_pos + target;
                OnChangeDispPos(movetime, alignaccel);
                relpos.RequestMove(lastpos_vector.x + target.x, lastpos_vector.y + target.y, movetime, alignaccel);
                OnChangeDispPos(movetime, alignaccel);
            }

            // Cleared last because the lookups above need the name.
            MotionName = "";
        }
    }
}
