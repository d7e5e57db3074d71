/*
 * A singleton that reads gamepad and keyboard state for twelve logical buttons. Each Update it
 * turns the raw state into a first-press flag and timed auto-repeat flags for each button. The
 * static accessors return false when no instance exists. GetButton reads the devices directly,
 * without the per-frame state. The flags hold the result of the latest MyInput.Update, so
 * depending on script order a caller may see this frame's input or the previous frame's.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;
using System;

class MyInput : SingletonMonoBehaviour<MyInput>
{
	/// <summary>
	/// One entry per Label, indexed by (int)Label and created in Start.
	/// </summary>
	private List<RepeatInfo> repeat_infos_list = new List<RepeatInfo>();
	/// <summary>
	/// One-shot press requests from SetButtonDownInternal, cleared by the next Update.
	/// </summary>
	private List<bool> force_input_list = new List<bool>();

	//こっから下がすべての入力を取ってくるやつ
	public enum Label
	{
		/// <summary>
		/// The order of these values must match button_info_list, because (int)label indexes it. Up
		/// and Right read the positive axis, while Down and Left read the negative one.
		/// </summary>
		Up,
		Down,
		Left,
		Right,
		Square,
		Triangle,
		R1,
		L1,
		Start,
		Select,
		Submit,
		Cancel,
	}

	//何を入力するかはButtonInfo.IsPressを見てください
	private static readonly List<ButtonInfo> button_info_list = new List<ButtonInfo>{
		new ButtonInfo ("Vertical",true),
		new ButtonInfo ("Vertical",false),
		new ButtonInfo ("Horizontal",false),
		new ButtonInfo ("Horizontal",true),
		new ButtonInfo ("Square",true),
		new ButtonInfo ("Triangle",true),
		new ButtonInfo ("R1",true),
		new ButtonInfo ("L1",true),
		new ButtonInfo ("Start",true),
		new ButtonInfo ("Select",true),
		new ButtonInfo ("Submit",true),
		new ButtonInfo ("Cancel",true)
	};

	/// <summary>
	/// is_down is true only on the first frame of a press, and is_repeat_down only on frames where
	/// a repeat tick fires. is_pressed carries the held state from frame to frame.
	/// </summary>
	private class RepeatInfo
	{
		public int repeatCount;
		public float timePressed;
		public bool is_down;
		public bool is_repeat_down;
		public bool is_pressed;
	}
	/// <summary>
	/// label picks the control to read, and is_positive picks the axis direction; is_positive is
	/// ignored for plain buttons.
	/// </summary>
	private class ButtonInfo
	{
		private string label;
		private bool is_positive;

		public ButtonInfo (string label, bool is_positive = true)
		{
			this.label = label;
			this.is_positive = is_positive;
		}

		public bool IsPress ()
		{
			// Gamepad and keyboard results are ORed, so either device alone counts as a press.
			bool is_press = false;

			//スワップ
			bool swap_enable = SingletonMonoBehaviour<MyApplication.UserData>.Instance.GetFlag (MyApplication.UserData.Flags.SWAP_DECIDE_BUTTON_FOR_EN);

			//PS4コントローラのチェック
			if (Gamepad.current != null) {
				switch (label) {
				case "Vertical":
					is_press |= is_positive ? Gamepad.current.dpad.up.isPressed : Gamepad.current.dpad.down.isPressed;
					// Both the d-pad and the left stick count for directions.
					is_press |= is_positive ? Gamepad.current.leftStick.up.isPressed : Gamepad.current.leftStick.down.isPressed;

					break;
				case "Horizontal":
					is_press |= is_positive ? Gamepad.current.dpad.right.isPressed : Gamepad.current.dpad.left.isPressed;
					is_press |= is_positive ? Gamepad.current.leftStick.right.isPressed : Gamepad.current.leftStick.left.isPressed;
					break;
				case "Square":
					is_press |= Gamepad.current.squareButton.isPressed;
					break;
				case "Triangle":
					is_press |= Gamepad.current.triangleButton.isPressed;
					break;
				case "L1":
					is_press |= Gamepad.current.leftShoulder.isPressed;
					break;
				case "R1":
					is_press |= Gamepad.current.rightShoulder.isPressed;
					break;
				case "Start":
					is_press |= Gamepad.current.startButton.isPressed;
					break;
				case "Select":
					{
						// PS4 : タッチパッド
						if (MyInput.IsPS4ControllerActive())
						{
							// The touchpad acts as Select only when the active pad's name
							// identifies it as a DualShock 4.
							is_press |= DualShockGamepad.current.touchpadButton.isPressed;
						}
						// Other : Select
						else
						{
							is_press |= Gamepad.current.selectButton.isPressed;
						}
					}
					break;
				case "Submit":
					// The swap flag switches Submit and Cancel between circle and cross. On other
					// pads these properties map to the east and south face buttons.
					is_press |= swap_enable ? Gamepad.current.crossButton.isPressed : Gamepad.current.circleButton.isPressed;
					break;
				case "Cancel":
					is_press |= swap_enable ? Gamepad.current.circleButton.isPressed : Gamepad.current.crossButton.isPressed;
					break;
				}
				
			}

			//keyboardのチェック
			if (Keyboard.current == null) return is_press;
			switch (label) {
			case "Vertical":
				is_press |= is_positive ? Keyboard.current.upArrowKey.isPressed : Keyboard.current.downArrowKey.isPressed;
				break;
			case "Horizontal":
				is_press |= is_positive ? Keyboard.current.rightArrowKey.isPressed : Keyboard.current.leftArrowKey.isPressed;
				break;
			case "Square":
				is_press |= Keyboard.current.sKey.isPressed;
				break;
			case "Triangle":
				is_press |= Keyboard.current.bKey.isPressed;
				break;
			case "L1":
				is_press |= Keyboard.current.yKey.isPressed;
				break;
			case "R1":
				is_press |= Keyboard.current.tKey.isPressed;
				break;
			case "Start":
				is_press |= Keyboard.current.spaceKey.isPressed;
				break;
			case "Select":
				is_press |= Keyboard.current.leftCtrlKey.isPressed;
				break;
			case "Submit":
				is_press |= Keyboard.current.enterKey.isPressed;
				break;
			case "Cancel":
				is_press |= Keyboard.current.escapeKey.isPressed;
				break;
			}

			return is_press;
		}


	}


	private const float REPEAT_START_TIME = 0.6f;
	/// <summary>
	/// Repeat starts after 0.6 s of holding and then ticks every 0.05 s.
	/// </summary>
	private const float REPEAT_INTERVAL = 0.05f;

	void Start ()
	{
		repeat_infos_list.Clear ();

		foreach (Label label in System.Enum.GetValues(typeof(Label)))
		{
			repeat_infos_list.Add(new RepeatInfo());
			force_input_list.Add(false);
		}
	}
	// Update is called once per frame
	void Update ()
	{
		for (int i = 0; i < repeat_infos_list.Count; i++)
		{
			RepeatInfo info = repeat_infos_list[i];
			// On the first frame of a physical or forced press, continue keeps is_down set for
			// this frame. A forced press with no key held is released by the next Update, so it
			// gives exactly one is_down frame.
			if (GetButton((Label)i) || force_input_list[i])
			{
				if (!info.is_pressed)
				{
					info.timePressed = 0.0f;
					info.repeatCount = 0;
					info.is_down = true;
					info.is_pressed = true;
					force_input_list[i] = false;
					continue;
				}
			}
			if (GetButton((Label)i))
			{

				info.is_down = false;
				info.is_repeat_down = false;

				// Unscaled time keeps the repeat rate steady when the game's time scale changes.
				info.timePressed += Time.unscaledDeltaTime;

				if (info.timePressed > REPEAT_START_TIME)
				{
					// For example, after 0.72 s: (0.72-0.6)/0.05 = 2.4, which floors to 2; if
					// repeatCount is 1, this frame repeats. A long frame that spans several ticks
					// still gives a single repeat frame.
					int repeat = Mathf.FloorToInt((info.timePressed - REPEAT_START_TIME) / REPEAT_INTERVAL);

					if (info.repeatCount < repeat)
					{
						info.is_repeat_down = true;
						info.repeatCount = repeat;
					}
				}
			}
			else
			{
				info.timePressed = 0.0f;
				info.repeatCount = 0;
				info.is_down = false;
				info.is_repeat_down = false;
				info.is_pressed = false;
			}
			// A forced request lasts only until this Update, whether or not it was used.
			force_input_list[i] = false;
		}
	}


	public bool GetButtonDownRepeatInternal (Label label)
	{
		// True on the first press frame and on every repeat frame.
		return repeat_infos_list [(int)label].is_down || repeat_infos_list [(int)label].is_repeat_down;
	}

	public bool GetButtonDownInternal (Label label)
	{
		return repeat_infos_list [(int)label].is_down;
	}

	/// <summary>
	/// 強制的にボタンを押しているフレームにする. 単フレーム入力系システムとの連携用
	/// </summary>
	/// <param name="label"></param>
	public void SetButtonDownInternal (Label label)
	{
		force_input_list [(int)label] = true;
	}

	public static bool GetButtonDown (Label label)
	{
		// The Unity object check is false when the instance is missing or destroyed.
		if (!SingletonMonoBehaviour<MyInput>.Instance) {
			return false;
		}

		return SingletonMonoBehaviour<MyInput>.Instance.GetButtonDownInternal (label);
	}

	public static bool GetButtonDownRepeat (Label label)
	{
		if (!SingletonMonoBehaviour<MyInput>.Instance) {
			return false;
		}

		return SingletonMonoBehaviour<MyInput>.Instance.GetButtonDownRepeatInternal (label);
	}
	public static bool GetButton (Label label)
	{
		return button_info_list [(int)label].IsPress ();
	}

	public static void SetButtonDown (Label label)
	{
		if (!SingletonMonoBehaviour<MyInput>.Instance) {
			return;
		}

		SingletonMonoBehaviour<MyInput>.Instance.SetButtonDownInternal (label);
	}

	// PS4コントローラがアクティブか
	public static bool IsPS4ControllerActive ()
	{
		// Each check compares the active pad's name with one layout name, so all three return
		// false for any other pad.
		if (Gamepad.current != null && Gamepad.current.name == "DualShock4GamepadHID")
		{
			return true;
		}
		return false;
	}

	// XBコントローラがアクティブか
	public static bool IsXBControllerActive()
	{
		if (Gamepad.current != null && Gamepad.current.name == "XInputControllerWindows")
		{
			return true;
		}
		return false;
	}

	// スイッチコントローラがアクティブか
	public static bool IsSwitchControllerActive()
	{
		if (Gamepad.current != null && Gamepad.current.name == "SwitchProControllerHID")
		{
			return true;
		}
		return false;
	}
}
