/*
 * A MyButton that tracks whether it is being held down, either by the Submit input while it is
 * selected or by the pointer, and shows its child named "Image" only while held. Pointer down, up
 * and exit and select and deselect only set flags; Update merges them every frame into isPressing
 * and updates the child's visibility when the state changed or after a click.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

/** @brief 長押し用のボタン */
public class MyButtonLongPress : MyButton
{
    public bool IsPressing => isPressing;

    bool isPressing;

    bool isPressingMouse;

    bool hasSelection;

    /// <summary>
    /// Starts true so the first Update sets the child's visibility even if the pressed state has
    /// not changed.
    /// </summary>
    bool isDirty = true;

    void Update()
    {
        var isPushedOld = isPressing;

        if (hasSelection)
        {
            // While selected, holding Submit counts as pressing even without the pointer;
            // otherwise only the pointer state counts.
            if (MyInput.GetButton(MyInput.Label.Submit))
            {
                isPressing = true;
            }
            else
            {
                isPressing = isPressingMouse;
            }
        }
        else
        {
            isPressing = isPressingMouse;
        }

        if (isPushedOld != isPressing)
        {
            isDirty = true;
        }


        if (isDirty)
        {
            if (isPressing)
            {
                // Both the child GameObject and its Image component are switched, so the child
                // shows only when both are on.
                transform.Find("Image").gameObject.SetActive(true);
                transform.Find("Image").GetComponent<Image>().enabled = true;
            }
            else
            {
                transform.Find("Image").gameObject.SetActive(false);
                transform.Find("Image").GetComponent<Image>().enabled = false;
            }
        }
    }
    
    public override void OnSelect(BaseEventData eventData)
    {
        hasSelection = true;
        base.OnSelect(eventData);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        hasSelection = false;
        base.OnDeselect(eventData);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        isPressingMouse = true;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        isPressingMouse = false;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        // Leaving the button counts as a release, so a drag off the button ends the hold even
        // before the pointer is released.
        isPressingMouse = false;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // The click sound is muted only for the length of this call, so a pointer click on this
        // button plays no click sound while onClick still runs.
        SetClickSEEnabled(false);
        base.OnPointerClick(eventData);
        
        SetClickSEEnabled(true);

        isDirty = true;
    }
    
    /// <summary>
    /// Left empty so Submit does not fire onClick; the Submit input only drives the held state in
    /// Update.
    /// </summary>
    public override void OnSubmit(BaseEventData eventData)
    {
           
    }
}
