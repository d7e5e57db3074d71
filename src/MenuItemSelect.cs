/*
 * Turns a Selectable into a left/right option picker. Label strings added through AddLabel are
 * cycled by arrow clicks or horizontal navigation, and the current one is written into both the
 * "Text" and "Text2" children. Each change plays a click sound, runs an animator clip, calls the
 * registered callback with the new index and tells the parent ButtonGroup. Start caches the arrow
 * objects, the original text color and Text2's visibility; Update reads these every frame to grey
 * the item out while it is not interactable and to restore it otherwise. The group comes from the
 * internal SetParentButtonGroup, and the highlight and click paths both use it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MyApplication;
using UnityEngine.EventSystems;

public class MenuItemSelect : Selectable, SelectableInterface
{
    Animator animator_;
    List<string> label_list_ = new List<string>();
    /// <summary>
    /// Index into label_list_ of the label on screen; GetValue reports it as a float.
    /// </summary>
    int label_index_;


    public void SetSelectSEEnabled(bool enabled)
    {
        select_se_enabled_ = enabled;
    }

    public void SetFirstSelectFlag()
    {
        first_select_flag_ = true;
    }
    public bool GetFirstSelectFlag()
    {
        return first_select_flag_;
    }
    bool select_se_enabled_ = true;
    public delegate void OnChangedCallBack(int index);

    /// <summary>
    /// Set through SetOnChangedCallback and invoked with the new label index after every increment
    /// or decrement; it stays null when nothing is registered.
    /// </summary>
    OnChangedCallBack on_changed_;
    protected override void Start()
    {
        base.Start();
        animator_ = GetComponent<Animator>();
        // Shows the label for the current index if labels were added before Start; with an empty
        // list SetLabelText returns without touching the texts.
        SetLabelText();


        right_arrow_ = transform.Find("RightArrow").gameObject;
        left_arrow_ = transform.Find("LeftArrow").gameObject;
        label_text_ = transform.Find("LabelText").gameObject;
        // Captured once here so that Update can put back the normal color and Text2 visibility
        // after greying the item out.
        text_color_ = gameObject.FindChildObjectRecursive("Text").GetComponent<TMPro.TextMeshProUGUI>().color;
        text2_enabled_ = gameObject.FindChildObjectRecursive("Text2").GetComponent<TMPro.TextMeshProUGUI>().enabled;
    }

    Color text_color_;
    bool text2_enabled_;
    GameObject right_arrow_;
    GameObject left_arrow_;
    GameObject label_text_;

    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        // base.OnPointerDown has already run even for a non-interactable item; only the value
        // change and the group notification are skipped.
        if (!interactable) return;

        // A hit counts when the raycast lands on the arrow itself or on a direct child of it, such
        // as its shine image.
        if (eventData.pointerCurrentRaycast.gameObject == right_arrow_ ||
            eventData.pointerCurrentRaycast.gameObject.transform.parent.gameObject == right_arrow_)
        {
            ValueIncrement();
        }

        if (eventData.pointerCurrentRaycast.gameObject == left_arrow_ ||
            eventData.pointerCurrentRaycast.gameObject.transform.parent.gameObject == left_arrow_)
        {
            ValueDecrement();
        }


        // Clicks anywhere on the item, not only on the arrows, are reported to the group as
        // clicks.
        parent_buttonGroup.OnMouseClick(this);
    }

    ButtonGroup parent_buttonGroup;
    SelectionState last_state;


    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // The sound and the group notification happen only when the state enters Highlighted or
        // Selected from Normal, so a move from Highlighted to Selected, or back from Pressed, does
        // not replay the sound. last_state starts as Normal, the enum's default value, so the
        // first highlight is reported.
        if (state == SelectionState.Highlighted || state == SelectionState.Selected)
        {
            if (last_state == SelectionState.Normal)
            {
                parent_buttonGroup.OnButtonSelected(this);
                if (select_se_enabled_)
                {
                    SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON);
                }
            }
        }

        last_state = state;
        base.DoStateTransition(state, instant);
    }

    public void SetLabelText()
    {
        // Out-of-range guard: with three labels, an index of 3 or more returns here and leaves the
        // previous text on screen, and an empty list always returns.
        if (label_list_.Count <= label_index_)
        {
            return;
        }
        GameObject text_obj = gameObject.FindChildObjectRecursive("Text");
        GameObject text_obj2 = gameObject.FindChildObjectRecursive("Text2");
        text_obj.GetComponent<TMPro.TextMeshProUGUI>().text = label_list_[label_index_];
        text_obj2.GetComponent<TMPro.TextMeshProUGUI>().text = label_list_[label_index_];
    }

    protected void Update()
    {
        // Copies the tint that the base Selectable is currently cross-fading on targetGraphic into
        // both arrow shine images every frame, so the shines follow the highlight fade.
        right_arrow_.transform.Find("RightArrowShine").GetComponent<Image>().color = this.GetComponent<MenuItemSelect>().targetGraphic.canvasRenderer.GetColor();
        left_arrow_.transform.Find("LeftArrowShine").GetComponent<Image>().color = this.GetComponent<MenuItemSelect>().targetGraphic.canvasRenderer.GetColor();

        // Non-interactable items get a fixed dark grey text and a hidden Text2; otherwise the
        // values saved in Start are restored.
        if (!interactable)
        {
            gameObject.FindChildObjectRecursive("Text").GetComponent<TMPro.TextMeshProUGUI>().color = new Color(0.3f, 0.3f, 0.3f);
            gameObject.FindChildObjectRecursive("Text2").GetComponent<TMPro.TextMeshProUGUI>().enabled = false;
        }
        else
        {
            gameObject.FindChildObjectRecursive("Text").GetComponent<TMPro.TextMeshProUGUI>().color = text_color_;
            gameObject.FindChildObjectRecursive("Text2").GetComponent<TMPro.TextMeshProUGUI>().enabled = text2_enabled_;
        }
    }

    internal void SetParentButtonGroup(ButtonGroup buttonGroup)
    {
        parent_buttonGroup = buttonGroup;
    }
    /// <summary>
    /// In Explicit navigation mode no left neighbour is returned, so when OnMove hands left input
    /// to the base class for an inactive or non-interactable item, focus does not leave sideways.
    /// </summary>
    public override Selectable FindSelectableOnLeft()
    {
        if (this.navigation.mode == Navigation.Mode.Explicit)
        {
            return null;
        }
        return base.FindSelectableOnLeft();
    }

    internal void SetLabelIndex(int label_index)
    {
        label_index_ = label_index;
        SetLabelText();
    }

    /// <summary>
    /// Same rule as FindSelectableOnLeft, for the right side.
    /// </summary>
    public override Selectable FindSelectableOnRight()
    {
        if (this.navigation.mode == Navigation.Mode.Explicit)
        {
            return null;
        }
        return base.FindSelectableOnRight();
    }


    public void SetOnChangedCallback(OnChangedCallBack callback)
    {
        on_changed_ = callback;
    }

    public void ClearLabel()
    {
        label_list_.Clear();
    }

    public void AddLabel(string label)
    {
        label_list_.Add(label);
    }
    /// <summary>
    /// When the item is active and interactable, Left and Right change the value instead of moving
    /// focus, and Up and Down still navigate through the base class; otherwise every direction goes
    /// to the base class.
    /// </summary>
    public override void OnMove(AxisEventData eventData)
    {
        if (!this.IsActive() || !this.IsInteractable())
        {
            base.OnMove(eventData);
            return;
        }

        switch (eventData.moveDir)
        {
            case MoveDirection.Left:
                ValueDecrement();
                break;
            case MoveDirection.Right:
                ValueIncrement();
                break;
            case MoveDirection.Up:
            case MoveDirection.Down:
                base.OnMove(eventData);
                break;
        }
    }

    public void ValueIncrement()
    {
        SoundManager.Instance.PlaySE(MyApplication.Label.SE.CLICK);

        this.animator_.Play("MenuItemSelectRight");
        label_index_++;
        // Wraps past the end: with three labels, index 2 becomes 3, which is above 2, so it
        // returns to 0. With an empty list the limit is -1 and the index stays 0.
        if (label_index_ > label_list_.Count - 1)
        {
            label_index_ = 0;
        }
        SetLabelText();
        if (on_changed_ != null) on_changed_(label_index_);

        if (parent_buttonGroup)
        {
            parent_buttonGroup.OnValueChanged(this);
        }
    }

    public void ValueDecrement()
    {
        SoundManager.Instance.PlaySE(MyApplication.Label.SE.CLICK);

        this.animator_.Play("MenuItemSelectLeft");
        label_index_--;
        if (label_index_ < 0)
        {
            // Wraps below zero to the last label, so 0 becomes 2 with three labels; Math.Max keeps
            // the index at 0 rather than -1 when the list is empty.
            label_index_ = Math.Max(label_list_.Count - 1, 0);
        }

        SetLabelText();
        if (on_changed_ != null) on_changed_(label_index_);
        if (parent_buttonGroup)
        {
            parent_buttonGroup.OnValueChanged(this);
        }
    }

    public void SetNormalstate()
    {
    }
    public void SetHighlighted()
    {
    }

    /// <summary>
    /// Calls made through SelectableInterface end here and leave parent_buttonGroup unchanged; only
    /// the internal SetParentButtonGroup stores the group.
    /// </summary>
    void SelectableInterface.SetParentButtonGroup(ButtonGroup button_group)
    {
    }

    public void SetAutoControl()
    {
    }

    public GameObject GetObject()
    {
        return gameObject;
    }

    public MyButton GetButtonObject()
    {
        return null;
    }

    public override void Select()
    {
        base.Select();
    }

    public float GetValue()
    {
        return label_index_;
    }

    bool first_select_flag_;
}
