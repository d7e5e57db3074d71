/*
 * Holds a color handed over by the reading-aid placement callback and applies it to this object's
 * TextMesh Pro text in Update.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TextUpdater : MonoBehaviour
{
    private Color color;
    private bool need_update = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Once a color has been set, the flag stays true, so the color is reassigned every frame
        // from then on.
        if ( need_update ) {
            GetComponent<TextMeshProUGUI>().color = color;
            return;
        }
    }

    public void SetColor(Color32 new_color)
    {
        color = new_color;
        need_update = true;
    }
}
