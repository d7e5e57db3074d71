// Stand-in for the Input System's devices (UnityEngine.InputSystem): the keyboard reads the stand-in
// engine's keys; no gamepad is attached (Gamepad.current and DualShockGamepad.current are null).
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
	public class InputDevice
	{
		public string name { get; }

		internal InputDevice(string name)
		{
			this.name = name;
		}
	}

	public class Keyboard : InputDevice
	{
		public static Keyboard current { get; } = new Keyboard();

		Keyboard() : base("Keyboard") { }

		public ButtonControl spaceKey { get; } = new ButtonControl("space");
		public ButtonControl enterKey { get; } = new ButtonControl("enter");
		public ButtonControl escapeKey { get; } = new ButtonControl("escape");
		public ButtonControl leftArrowKey { get; } = new ButtonControl("leftArrow");
		public ButtonControl rightArrowKey { get; } = new ButtonControl("rightArrow");
		public ButtonControl upArrowKey { get; } = new ButtonControl("upArrow");
		public ButtonControl downArrowKey { get; } = new ButtonControl("downArrow");
		public ButtonControl leftCtrlKey { get; } = new ButtonControl("leftCtrl");
		public ButtonControl bKey { get; } = new ButtonControl("b");
		public ButtonControl sKey { get; } = new ButtonControl("s");
		public ButtonControl tKey { get; } = new ButtonControl("t");
		public ButtonControl yKey { get; } = new ButtonControl("y");
	}

	public class Gamepad : InputDevice
	{
		/// <summary>No gamepad is attached.</summary>
		public static Gamepad current
		{
			get { return null; }
		}

		internal Gamepad(string name) : base(name) { }

		public ButtonControl crossButton { get; } = new ButtonControl(null);
		public ButtonControl circleButton { get; } = new ButtonControl(null);
		public ButtonControl squareButton { get; } = new ButtonControl(null);
		public ButtonControl triangleButton { get; } = new ButtonControl(null);
		public ButtonControl startButton { get; } = new ButtonControl(null);
		public ButtonControl selectButton { get; } = new ButtonControl(null);
		public ButtonControl leftShoulder { get; } = new ButtonControl(null);
		public ButtonControl rightShoulder { get; } = new ButtonControl(null);
		public DpadControl dpad { get; } = new DpadControl();
		public StickControl leftStick { get; } = new StickControl();
	}
}

namespace UnityEngine.InputSystem.DualShock
{
	public class DualShockGamepad : Gamepad
	{
		/// <summary>No DualShock is attached.</summary>
		public static new DualShockGamepad current
		{
			get { return null; }
		}

		internal DualShockGamepad(string name) : base(name) { }

		public ButtonControl touchpadButton { get; } = new ButtonControl(null);
	}
}
