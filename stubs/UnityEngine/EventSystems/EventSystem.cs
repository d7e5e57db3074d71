// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): keeps the current selection, tells the old and
// new selected objects (OnDeselect/OnSelect), and each frame lets the input module on its object process input.
// Nothing is under a pointer: RaycastAll finds nothing.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.UI;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		GameObject m_CurrentSelected;
		bool m_SelectionGuard;

		/// <summary>The most recently enabled event system still enabled.</summary>
		public static EventSystem current
		{
			get
			{
				s_EventSystems.RemoveAll(e => e == null);
				return s_EventSystems.Count > 0 ? s_EventSystems[s_EventSystems.Count - 1] : null;
			}
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		internal bool alreadySelecting
		{
			get { return m_SelectionGuard; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			try
			{
				if (selected == m_CurrentSelected) return;
				Execute<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(pointer));
				m_CurrentSelected = selected;
				Execute<ISelectHandler>(m_CurrentSelected, h => h.OnSelect(pointer));
			}
			finally
			{
				m_SelectionGuard = false;
			}
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}

		/// <summary>Runs the handler on every component of target that implements T and is enabled
		/// (as the engine's event execution does); false when none did.</summary>
		internal static bool Execute<T>(GameObject target, Action<T> functor) where T : class, IEventSystemHandler
		{
			if (target == null) return false;
			bool any = false;
			foreach (Component c in target.GetComponents<Component>())
			{
				T handler = c as T;
				if (handler == null) continue;
				Behaviour behaviour = c as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled) continue;
				functor(handler);
				any = true;
			}
			return any;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_EventSystems.Remove(this);
			s_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			s_EventSystems.Remove(this);
			base.OnDisable();
		}

		void Update()
		{
			if (current != this) return;
			InputSystemUIInputModule module = GetComponent<InputSystemUIInputModule>();
			if (module != null && module.isActiveAndEnabled) module.Process();
		}
	}
}
