// Stand-in for the engine's old UnityEngine.Input class: keys read the states set through
// StandIn.Engine; no mouse button is pressed and no touch happens.
namespace UnityEngine
{
	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return new Touch(); }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }

		/// <summary>"Horizontal" and "Vertical" follow the arrow keys; other axes rest at 0.</summary>
		public static float GetAxis(string axisName)
		{
			switch (axisName) {
			case "Horizontal": return Key("rightArrow") - Key("leftArrow");
			case "Vertical": return Key("upArrow") - Key("downArrow");
			default: return 0f;
			}
		}
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		static float Key(string k) { return StandIn.Engine.IsKeyHeld(k) ? 1f : 0f; }

		public static bool GetButtonDown(string buttonName)
		{
			switch (buttonName) {
			case "Submit": return StandIn.Engine.IsKeyDown("enter");
			case "Cancel": return StandIn.Engine.IsKeyDown("escape");
			default: return false;
			}
		}

		public static bool GetKeyDown(KeyCode key) { return StandIn.Engine.IsKeyDown(KeyName(key)); }
		public static bool GetKey(KeyCode key) { return StandIn.Engine.IsKeyHeld(KeyName(key)); }

		static string KeyName(KeyCode key)
		{
			string n = key.ToString();
			switch (n) {
			case "Return": return "enter";
			case "LeftControl": return "leftCtrl";
			}
			if (n.StartsWith("Alpha")) return n.Substring(5);
			return char.ToLowerInvariant(n[0]) + n.Substring(1);
		}
	}
}
