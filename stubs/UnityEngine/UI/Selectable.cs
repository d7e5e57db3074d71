// Stand-in for UnityEngine.UI.Selectable (Unity UI): the base of buttons, toggles and sliders. Keeps
// navigation, transition, tints, target graphic and interactable; tracks pointer and selection events into a
// selection state and tints the target graphic for it; moves the EventSystem's selection on OnMove.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler,
		IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint }

		protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

		Navigation m_Navigation = new Navigation { mode = Navigation.Mode.Automatic };
		Transition m_Transition = Transition.ColorTint;
		ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		Graphic m_TargetGraphic;
		bool m_Interactable = true;
		bool m_GroupsAllowInteraction = true;

		bool isPointerInside;
		bool isPointerDown;
		bool hasSelection;

		public Navigation navigation
		{
			get { return m_Navigation; }
			set
			{
				if (SameNavigation(m_Navigation, value)) return;
				m_Navigation = value;
				OnSetProperty();
			}
		}

		public Transition transition
		{
			get { return m_Transition; }
			set
			{
				if (m_Transition == value) return;
				m_Transition = value;
				OnSetProperty();
			}
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set
			{
				m_Colors = value;
				OnSetProperty();
			}
		}

		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set
			{
				if (ReferenceEquals(m_TargetGraphic, value)) return;
				m_TargetGraphic = value;
				OnSetProperty();
			}
		}

		/// <summary>Turning it off also drops the EventSystem's selection when this object holds it.</summary>
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				EventSystem es = EventSystem.current;
				if (!m_Interactable && es != null && es.currentSelectedGameObject == gameObject)
					es.SetSelectedGameObject(null);
				OnSetProperty();
			}
		}

		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { targetGraphic = value; }
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable()) return SelectionState.Disabled;
				if (isPointerDown) return SelectionState.Pressed;
				if (hasSelection) return SelectionState.Selected;
				if (isPointerInside) return SelectionState.Highlighted;
				return SelectionState.Normal;
			}
		}

		/// <summary>Interactable itself and not inside an enabled CanvasGroup that blocks interaction.</summary>
		public virtual bool IsInteractable()
		{
			return m_Interactable && ParentGroupsAllowInteraction();
		}

		bool ParentGroupsAllowInteraction()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable) return false;
				}
			}
			return true;
		}

		/// <summary>Called by a CanvasGroup above this one when its interactable changes.</summary>
		internal void OnCanvasGroupChanged()
		{
			bool allow = ParentGroupsAllowInteraction();
			if (allow == m_GroupsAllowInteraction) return;
			m_GroupsAllowInteraction = allow;
			OnSetProperty();
		}

		void OnSetProperty()
		{
			DoStateTransition(currentSelectionState, false);
		}

		static bool SameNavigation(Navigation a, Navigation b)
		{
			return a.mode == b.mode && ReferenceEquals(a.selectOnUp, b.selectOnUp) && ReferenceEquals(a.selectOnDown, b.selectOnDown)
				&& ReferenceEquals(a.selectOnLeft, b.selectOnLeft) && ReferenceEquals(a.selectOnRight, b.selectOnRight);
		}

		protected override void Awake()
		{
			base.Awake();
			if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			EventSystem es = EventSystem.current;
			if (es != null && es.currentSelectedGameObject == gameObject) hasSelection = true;
			isPointerDown = false;
			m_GroupsAllowInteraction = ParentGroupsAllowInteraction();
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable()
		{
			InstantClearState();
			base.OnDisable();
		}

		/// <summary>Forgets pointer and selection and puts the tint back to white at once.</summary>
		protected virtual void InstantClearState()
		{
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
			if (m_Transition == Transition.ColorTint) StartColorTween(Color.white, true);
		}

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			if (!gameObject.activeInHierarchy) return;
			Color tintColor;
			switch (state)
			{
				case SelectionState.Normal: tintColor = m_Colors.normalColor; break;
				case SelectionState.Highlighted: tintColor = m_Colors.highlightedColor; break;
				case SelectionState.Pressed: tintColor = m_Colors.pressedColor; break;
				case SelectionState.Selected: tintColor = m_Colors.highlightedColor; break;
				case SelectionState.Disabled: tintColor = m_Colors.disabledColor; break;
				default: tintColor = Color.black; break;
			}
			if (m_Transition == Transition.ColorTint) StartColorTween(tintColor * m_Colors.colorMultiplier, instant);
		}

		void StartColorTween(Color targetColor, bool instant)
		{
			if (m_TargetGraphic == null) return;
			m_TargetGraphic.CrossFadeColor(targetColor, instant ? 0f : m_Colors.fadeDuration, true, true);
		}

		void EvaluateAndTransitionToSelectionState()
		{
			if (!IsActive() || !IsInteractable()) return;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual Selectable FindSelectableOnLeft()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnLeft;
			return m_Navigation.mode == Navigation.Mode.Automatic ? FindSelectable(-1f, 0f) : null;
		}

		public virtual Selectable FindSelectableOnRight()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnRight;
			return m_Navigation.mode == Navigation.Mode.Automatic ? FindSelectable(1f, 0f) : null;
		}

		public virtual Selectable FindSelectableOnUp()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnUp;
			return m_Navigation.mode == Navigation.Mode.Automatic ? FindSelectable(0f, 1f) : null;
		}

		public virtual Selectable FindSelectableOnDown()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnDown;
			return m_Navigation.mode == Navigation.Mode.Automatic ? FindSelectable(0f, -1f) : null;
		}

		/// <summary>The active, interactable, navigable selectable whose position lies most nearly and most
		/// squarely in direction (dx, dy) from this one's; null when none lies that way.</summary>
		Selectable FindSelectable(float dx, float dy)
		{
			Vector3 from = transform.position;
			Selectable best = null;
			float bestScore = 0f;
			foreach (Selectable sel in FindObjectsOfType<Selectable>())
			{
				if (sel == this || !sel.isActiveAndEnabled || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
					continue;
				Vector3 to = sel.transform.position;
				float x = to.x - from.x, y = to.y - from.y;
				float dot = x * dx + y * dy;
				if (dot <= 0f) continue;
				float score = dot / (x * x + y * y);
				if (score > bestScore)
				{
					bestScore = score;
					best = sel;
				}
			}
			return best;
		}

		public virtual void OnMove(AxisEventData eventData)
		{
			switch (eventData.moveDir)
			{
				case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
				case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
				case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
				case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
			}
		}

		void Navigate(AxisEventData eventData, Selectable sel)
		{
			if (sel != null && sel.IsActive()) eventData.selectedObject = sel.gameObject;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			EventSystem es = EventSystem.current;
			if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && es != null)
				es.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			isPointerDown = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			hasSelection = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			hasSelection = false;
			EvaluateAndTransitionToSelectionState();
		}

		/// <summary>Makes this the EventSystem's selected object (unless a selection is under way).</summary>
		public virtual void Select()
		{
			EventSystem es = EventSystem.current;
			if (es == null || es.alreadySelecting) return;
			es.SetSelectedGameObject(gameObject);
		}
	}
}
