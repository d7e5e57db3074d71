/*
 * Copies the alpha driven by uTweenAlpha onto the TextMeshProUGUI color every frame.
 */
using UnityEngine;
using TMPro;
using uTools;

public class GlowPingPong : MonoBehaviour
{
    private void Start()
    {
	}

	private void Update()
	{
		Color col = GetComponent<TextMeshProUGUI> ().color;
		col.a = GetComponent<uTools.uTweenAlpha> ().alpha;
		GetComponent<TextMeshProUGUI> ().color = col;
	}
}
