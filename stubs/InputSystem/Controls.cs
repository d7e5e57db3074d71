// Stand-in for the Input System's controls (UnityEngine.InputSystem.Controls): a button reads the
// stand-in engine's key state by name; a control of a device that isn't attached is never pressed.
namespace UnityEngine.InputSystem.Controls
{
	public class ButtonControl
	{
		readonly string keyName;

		internal ButtonControl(string keyName)
		{
			this.keyName = keyName;
		}

		public bool isPressed
		{
			get { return keyName != null && StandIn.Engine.IsKeyHeld(keyName); }
		}
	}

	public class DpadControl
	{
		public ButtonControl up { get; } = new ButtonControl(null);
		public ButtonControl down { get; } = new ButtonControl(null);
		public ButtonControl left { get; } = new ButtonControl(null);
		public ButtonControl right { get; } = new ButtonControl(null);
	}

	public class StickControl
	{
		public ButtonControl up { get; } = new ButtonControl(null);
		public ButtonControl down { get; } = new ButtonControl(null);
		public ButtonControl left { get; } = new ButtonControl(null);
		public ButtonControl right { get; } = new ButtonControl(null);
	}
}
