/*
 * Extends the UI Slider so that every drag, move and pointer-down is reported to a parent
 * ButtonGroup, and replaces the base color transition with its own. On Highlighted or Selected it
 * swaps five child images to sprites from a SliderSpriteHolder on the same object, and it clears
 * those overrides on Normal. The chosen tint is cross-faded onto every child Graphic except ones
 * named "Text". Entering Highlighted or Selected from Normal plays the select sound when enabled
 * and tells the group, which is used there without a null check.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuItemSlider : Slider, SelectableInterface
{
    /// <summary>
    /// Filled on the first read of Graphics and then kept, so graphics added under the slider later
    /// are not picked up.
    /// </summary>
    private UnityEngine.UI.Graphic[] m_graphics;
    private GameObject backGroundObj;
    private GameObject fillSpriteObj;
    private GameObject handleSpriteObj;
    private GameObject imageSpriteObj;
    private GameObject imageSpriteObj2;

    override protected void Start()
    {
        base.Start();

        backGroundObj = gameObject.FindChildObjectRecursive("Background");
        fillSpriteObj = gameObject.FindChildObjectRecursive("Fill");
        handleSpriteObj = gameObject.FindChildObjectRecursive("Handle");
        imageSpriteObj = gameObject.FindChildObjectRecursive("Image");
        // Found by name anywhere below the slider. DoStateTransition checks only Background and
        // uses the other four directly once it exists.
        imageSpriteObj2 = gameObject.FindChildObjectRecursive("Image (1)");
    }

    bool select_se_enabled_ = true;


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

    bool first_select_flag_;

    public void SetAutoControl()
    {
    }

    public void SetHighlighted()
    {
    }

    public void SetNormalstate()
    {
    }

    public override void Select()
    {
        base.Select();
    }

    protected UnityEngine.UI.Graphic[] Graphics
    {
        get
        {
            if (m_graphics == null)
                m_graphics = transform.GetComponentsInChildren<UnityEngine.UI.Graphic>();
            return m_graphics;
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        // Reported after the base class has moved the value, so the group sees the new value.
        if (parent_buttonGroup)
        {
            parent_buttonGroup.OnValueChanged(this);
        }
    }

    public override void OnMove(AxisEventData eventData)
    {
        // The group is notified for every direction, including Up and Down moves that only change
        // focus.
        base.OnMove(eventData);
        if (parent_buttonGroup)
        {
            parent_buttonGroup.OnValueChanged(this);
        }

    }
    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        // A pointer-down is reported both as a value change and as a click; the base handler may
        // already have moved the value to the pointer position.
        if (parent_buttonGroup)
        {
            parent_buttonGroup.OnValueChanged(this);
            parent_buttonGroup.OnMouseClick(this);
        }
    }
    ButtonGroup parent_buttonGroup;
    SelectionState last_state;

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // Only a change from Normal to Highlighted or Selected notifies the group and plays the
        // sound; last_state starts at Normal, the enum default.
        if (state == SelectionState.Highlighted || state == SelectionState.Selected)
        {
            if (last_state == SelectionState.Normal)
            {
                parent_buttonGroup.OnButtonSelected(this);
                if (select_se_enabled_)
                {
                    MyApplication.SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON);
                }
            }
        }

        // base.DoStateTransition is never called; the tint and sprite swap below take the place of
        // Selectable's own transition.
        last_state = state;



        Color tintColor;
        switch (state)
        {
            case SelectionState.Normal:
                tintColor = colors.normalColor;

                // backGroundObj is null when the base class runs a transition from OnEnable before
                // Start, and also when there is no Background child; the sprite swap is skipped in
                // both cases.
                if (backGroundObj)
                {
                    backGroundObj.GetComponent<Image>().overrideSprite = null;
                    fillSpriteObj.GetComponent<Image>().overrideSprite = null;
                    handleSpriteObj.GetComponent<Image>().overrideSprite = null;
                    imageSpriteObj.GetComponent<Image>().overrideSprite = null;
                    imageSpriteObj2.GetComponent<Image>().overrideSprite = null;
                }
                break;
            case SelectionState.Highlighted:
            case SelectionState.Selected:
                tintColor = colors.highlightedColor;


                if (backGroundObj)
                {
                    backGroundObj.GetComponent<Image>().overrideSprite = GetComponent<SliderSpriteHolder>().backGroundSprite;
                    fillSpriteObj.GetComponent<Image>().overrideSprite = GetComponent<SliderSpriteHolder>().fillSprite;
                    handleSpriteObj.GetComponent<Image>().overrideSprite = GetComponent<SliderSpriteHolder>().handleSprite;
                    imageSpriteObj.GetComponent<Image>().overrideSprite = GetComponent<SliderSpriteHolder>().imageSprite;
                    imageSpriteObj2.GetComponent<Image>().overrideSprite = GetComponent<SliderSpriteHolder>().imageSprite;
                }
                break;
            case SelectionState.Pressed:
                tintColor = colors.pressedColor;
                break;
            case SelectionState.Disabled:
                tintColor = colors.disabledColor;
                break;
            default:
                // Any state outside the four handled ones falls back to black.
                tintColor = Color.black;
                break;
        }
        // No tween runs on an inactive object; on an active one, any Transition mode other than
        // ColorTint throws NotSupportedException.
        if (this.gameObject.activeInHierarchy)
        {
            switch (transition)
            {
                case Transition.ColorTint:
                    // colorMultiplier scales every channel, alpha included: a highlight of (0.5,
                    // 0.5, 0.5, 1) with a multiplier of 2 becomes (1, 1, 1, 2).
                    ColorTween(tintColor * colors.colorMultiplier, instant);
                    break;
                default:
                    throw new System.NotSupportedException();
            }
        }
    }

    public void SetParentButtonGroup(ButtonGroup buttonGroup)
    {
        parent_buttonGroup = buttonGroup;
    }


    private void ColorTween(Color targetColor, bool instant)
    {
        // Without a targetGraphic no child is tinted at all, although the loop below only uses the
        // cached child list.
        if (targetGraphic == null)
        {
            return;
        }

        foreach (var g in Graphics)
        {
            // Children named "Text" keep their own color. Instant transitions use a zero fade, and
            // the cross-fade ignores time scale and includes alpha.
            if (g && g.name != "Text")
            {
                g.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
            }
        }
    }

    public GameObject GetObject()
    {
        return gameObject;
    }

    public MyButton GetButtonObject()
    {
        return null;
    }

    public float GetValue()
    {
        // Returns the slider's current value. SetValue assigns through the value property, so
        // Slider clamps it to its range and raises onValueChanged.
        return value;
    }

    public void SetValue(float value)
    {
        this.value = value;
    }

}
