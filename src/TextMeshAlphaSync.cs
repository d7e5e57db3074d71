/*
 * On Awake, sets the parent's MyButton second target graphic to this object's Image, or to its
 * TextMeshProUGUI when there is no Image.
 */
using UnityEngine;

public class TextMeshAlphaSync : MonoBehaviour {
	void Awake()
	{
		this.transform.parent.GetComponent<MyButton>().m_TargetGraphic2 = GetComponent<UnityEngine.UI.Image>();

		if(!this.transform.parent.GetComponent<MyButton>().m_TargetGraphic2)
		{
			this.transform.parent.GetComponent<MyButton>().m_TargetGraphic2 = GetComponent<TMPro.TextMeshProUGUI>();
		}
	}

	void Update () {
	}
}
