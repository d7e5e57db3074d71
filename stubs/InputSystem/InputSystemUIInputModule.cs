// Stand-in for UnityEngine.InputSystem.UI.InputSystemUIInputModule: the UI input module. Its actions
// asset holds the UI map; Process (called by the EventSystem each frame) sends a Move to the selected
// object when an arrow key goes down and a Submit when Enter goes down (to the handlers that are
// enabled, as the engine does). No pointer, no key repeat.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
	public class InputSystemUIInputModule : MonoBehaviour
	{
		InputActionAsset m_ActionsAsset = CreateDefaultActions();

		public InputActionAsset actionsAsset
		{
			get { return m_ActionsAsset; }
			set { m_ActionsAsset = value; }
		}

		public virtual void Process()
		{
			EventSystem eventSystem = EventSystem.current;
			if (eventSystem == null || eventSystem.currentSelectedGameObject == null)
			{
				return;
			}
			if (StandIn.Engine.IsKeyDown("upArrow")) Move(eventSystem, MoveDirection.Up);
			if (StandIn.Engine.IsKeyDown("downArrow")) Move(eventSystem, MoveDirection.Down);
			if (StandIn.Engine.IsKeyDown("leftArrow")) Move(eventSystem, MoveDirection.Left);
			if (StandIn.Engine.IsKeyDown("rightArrow")) Move(eventSystem, MoveDirection.Right);
			if (StandIn.Engine.IsKeyDown("enter"))
			{
				BaseEventData data = new BaseEventData(eventSystem);
				EventSystem.Execute<ISubmitHandler>(eventSystem.currentSelectedGameObject, h => h.OnSubmit(data));
			}
		}

		static void Move(EventSystem eventSystem, MoveDirection direction)
		{
			AxisEventData data = new AxisEventData(eventSystem);
			data.moveDir = direction;
			EventSystem.Execute<IMoveHandler>(eventSystem.currentSelectedGameObject, h => h.OnMove(data));
		}

		/// <summary>The UI map the module reads (the project's own actions file is not shipped).</summary>
		static InputActionAsset CreateDefaultActions()
		{
			InputActionAsset asset = new InputActionAsset();
			asset.Add("UI", new InputAction("Navigate", "<Keyboard>/upArrow", "<Keyboard>/downArrow", "<Keyboard>/leftArrow", "<Keyboard>/rightArrow", "<Gamepad>/dpad", "<Gamepad>/leftStick"));
			asset.Add("UI", new InputAction("Submit", "<Keyboard>/enter", "<Gamepad>/buttonEast"));
			asset.Add("UI", new InputAction("Cancel", "<Keyboard>/escape", "<Gamepad>/buttonSouth"));
			return asset;
		}
	}
}
