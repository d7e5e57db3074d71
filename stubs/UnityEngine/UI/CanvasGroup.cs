// Stand-in for UnityEngine.CanvasGroup: alpha, interactable and blocksRaycasts of a UI subtree. Selectables
// below an enabled group are not interactable while its interactable is false; changing it re-evaluates them.
using UnityEngine.UI;

namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		bool m_Interactable = true;

		public float alpha { get; set; } = 1f;
		public bool blocksRaycasts { get; set; } = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				if (gameObject == null) return;
				foreach (Selectable s in GetComponentsInChildren<Selectable>())
					s.OnCanvasGroupChanged();
			}
		}
	}
}
