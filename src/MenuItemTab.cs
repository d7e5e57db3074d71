/*
 * Runs a row of tab items, children named Item0, Item1 and so on, inside one Selectable, and
 * tracks two indices. temp_select_index_ is the cursor, moved by hover and by left/right input;
 * select_index_ is the committed choice, set by a click, the Submit button or SetSelectIndex.
 * DecideExec copies the cursor into the committed index and reports it to the parent ButtonGroup
 * and the callback. RefleshDisp, run every frame from Update and after each change, redraws every
 * item from the two indices and the disabled list. A cursor of -1 means none: DoStateTransition
 * sets it on Normal and restores it from the committed index on highlight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MyApplication;
using UnityEngine.EventSystems;

public class MenuItemTab : Selectable, SelectableInterface
{
    Animator animator_;
    /// <summary>
    /// Filled by ResetItems from Awake; positions in this list are the indices used throughout the
    /// class.
    /// </summary>
    List<GameObject> item_list_ = new List<GameObject>();
    /// <summary>
    /// Indices that the cursor skips and clicks refuse, and that are drawn grey; entries are added
    /// but never removed.
    /// </summary>
    List<int> disabled_item_index = new List<int>();
    /// <summary>
    /// Starts at 0 and becomes -1 when the control returns to Normal.
    /// </summary>
    int temp_select_index_;
    int select_index_;
    bool select_se_enabled_ = true;
    public delegate void OnChangedCallBack(int index);

    OnChangedCallBack on_changed_;


    public void SetFirstSelectFlag()
    {
        first_select_flag_ = true;
    }
    public bool GetFirstSelectFlag()
    {
        return first_select_flag_;
    }
    public void SetSelectSEEnabled(bool enabled)
    {
        select_se_enabled_ = enabled;
    }

    protected override void Awake()
    {
        base.Awake();
        ResetItems();
    }

    public void ResetItems()
    {
        item_list_.Clear();
        // Collects at most 20 items and stops at the first missing or inactive one: if Item0 and
        // Item1 are active and Item2 is inactive, Item3 is never read even when it is active.
        for (int i=0;i< 20; ++i)
        {
            Transform t = transform.Find("Item" + i.ToString());
            if (!t || !t.gameObject.activeSelf) break;            
            item_list_.Add(t.gameObject);
        }
    }


    protected override void Start()
    {
        base.Start();
        animator_ = GetComponent<Animator>();
        RefleshDisp();
    }

    GameObject FindPointerObject(UnityEngine.EventSystems.PointerEventData eventData)
    {
        GameObject find_obj = eventData.pointerCurrentRaycast.gameObject;
        // The raycast may hit a child graphic of an item, so its direct parent is tried as well; a
        // hit two or more levels down finds nothing.
        GameObject result = item_list_.Find(obj=>obj == find_obj);
        if (result == null)
        {   //親オブジェクトも検索
            find_obj = find_obj.transform.parent.gameObject;
            result = item_list_.Find(obj => obj == find_obj);
        }

        int find_index = item_list_.IndexOf(result);
        // Pointer hits on disabled items are treated like hits on nothing.
        if (disabled_item_index.Contains(find_index)) return null;
        return result;
    }

    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // When the control is not interactable nothing runs, not even the base press handling.
        if (!interactable) return;
        base.OnPointerDown(eventData);

        GameObject select_obj = FindPointerObject(eventData);

        if (select_obj == null) return;

        int index = item_list_.IndexOf(select_obj);
        // A click moves the cursor and commits it immediately through DecideExec.
        temp_select_index_ = index;
        RefleshDisp();

        DecideExec();
        parent_buttonGroup.OnMouseClick(this);
    }


    void DisableRaycastAll(int index)
    {
        // Afterwards only the graphics of the item at index, and its children, are raycast
        // targets, so no other item can be hit until EnableRaycastAll runs on the return to
        // Normal.
        for (int i = 0; i < item_list_.Count; i++)
        {
            GameObject obj = item_list_[i];
            bool enable_raycast = false;
            if (index == i)
            {
                enable_raycast = true;
            }


            if (obj.GetComponent<UnityEngine.UI.Graphic>())
            {
                obj.GetComponent<UnityEngine.UI.Graphic>().raycastTarget = enable_raycast;
            }

            Graphic[] childs = obj.GetComponentsInChildren<Graphic>();

            foreach (Graphic img in childs)
            {
                img.raycastTarget = enable_raycast;
            }
        }
    }

    void EnableRaycastAll()
    {
        for (int i = 0; i < item_list_.Count; i++)
        {
            GameObject obj = item_list_[i];
            bool enable_raycast = true;
           
            if (obj.GetComponent<UnityEngine.UI.Graphic>())
            {
                obj.GetComponent<UnityEngine.UI.Graphic>().raycastTarget = enable_raycast;
            }

            Graphic[] childs = obj.GetComponentsInChildren<Graphic>();

            foreach (Graphic img in childs)
            {
                img.raycastTarget = enable_raycast;
            }
        }
    }


    public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        GameObject select_obj = FindPointerObject(eventData);

        if (select_obj == null) return;

        int index = item_list_.IndexOf(select_obj);

        // Checked before base.OnPointerEnter, so currentSelectionState still holds the state
        // before this entry. Moving between items of an already highlighted tab plays the sound
        // here, while entering from Normal gets its sound from DoStateTransition.
        if (currentSelectionState == SelectionState.Highlighted || currentSelectionState == SelectionState.Selected)
        {
            if (temp_select_index_ != index)
            {
                SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON);
            }
        }
        
        temp_select_index_ = index;

        DisableRaycastAll(index);
        RefleshDisp();
        base.OnPointerEnter(eventData);
    }

    ButtonGroup parent_buttonGroup;
    SelectionState last_state;
    bool first_select_flag_;



    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // Reaching Highlighted or Selected from Normal plays the sound first and then notifies the
        // group; last_state starts as Normal.
        if (state == SelectionState.Highlighted || state == SelectionState.Selected)
        {
            if (last_state == SelectionState.Normal)
            {
                if (select_se_enabled_)
                {
                    SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON);
                }
                parent_buttonGroup.OnButtonSelected(this);
            }
        }

        last_state = state;

        if (state == SelectionState.Highlighted || state == SelectionState.Selected)
        {
            // On highlight the cursor reappears on the committed item; on Normal it is cleared to
            // -1 and raycasts are restored. Pressed and Disabled leave it as it is.
            if (temp_select_index_ == -1)
            {
                temp_select_index_ = select_index_;
            }
        }
        else
        {
            if (state == SelectionState.Normal)
            {
                if (temp_select_index_ != -1)
                {
                    temp_select_index_ = -1;
                    EnableRaycastAll();
                }
            }
        }

        RefleshDisp();
        base.DoStateTransition(state, instant);
    }

    protected void Update()
    {
        // A Submit press commits the current cursor; DecideExec ignores it once DoStateTransition
        // has cleared the cursor to -1 on Normal.
        RefleshDisp();

        if (MyInput.GetButtonDown(MyInput.Label.Submit))
        {
            DecideExec();
        }
    }

    internal void SetParentButtonGroup(ButtonGroup buttonGroup)
    {
        parent_buttonGroup = buttonGroup;
    }

    /// <summary>
    /// Explicit navigation yields no left or right neighbour, so horizontal input that OnMove hands
    /// to the base class does not move focus.
    /// </summary>
    public override Selectable FindSelectableOnLeft()
    {
        if (navigation.mode == Navigation.Mode.Explicit)
        {
            return null;
        }
        return base.FindSelectableOnLeft();
    }



    internal void SetSelectIndex(int select_index)
    {
        // Changes only the committed index and the display; the cursor, the callback and the group
        // are left untouched.
        select_index_ = select_index;
        RefleshDisp();
    }

    
    internal void SetDeactiveIndex(int index, bool hide=false)
    {
        // Duplicates do no harm because only Contains reads this list. With hide set, the Item
        // object is deactivated but stays in item_list_; a later ResetItems would end the list
        // just before it.
        disabled_item_index.Add(index);

        Transform t = transform.Find("Item" + index.ToString());
        if (t && hide)
        {
            t.gameObject.SetActive(false);
        }
    }

    internal bool IsDeactiveIndex(int index)
    {
        return disabled_item_index.Contains(index);
    }

    

    public override Selectable FindSelectableOnRight()
    {
        if (navigation.mode == Navigation.Mode.Explicit)
        {
            return null;
        }

        return base.FindSelectableOnRight();
    }


    public void SetOnChangedCallback(OnChangedCallBack callback)
    {
        on_changed_ = callback;
    }


    /// <summary>
    /// Left and Right only move the cursor, and committing needs Submit or a click. Up and Down,
    /// and any input on an inactive or non-interactable tab, go to the base class.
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
        SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON);

        temp_select_index_++;
        // Wraps past the end and then steps over disabled items: with four items, item 1 disabled
        // and the cursor at 0, it moves to 1 and then to 2. A cursor of -1 lands on 0.
        if (temp_select_index_ > item_list_.Count - 1)
        {
            temp_select_index_ = 0;
        }
        while (disabled_item_index.Contains(temp_select_index_))
        {
            //次のIndexへ
            temp_select_index_++;
            if (temp_select_index_ > item_list_.Count - 1)
            {
                temp_select_index_ = 0;
            }
        }
        RefleshDisp();
    }

    public void ValueDecrement()
    {
        SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON);

        temp_select_index_--;
        if (temp_select_index_ < 0)
        {
            // Wraps below zero to the last item, so a cursor of -1 or 0 both reach Count - 1, and
            // then steps down past disabled items: with four items, item 3 disabled and the cursor
            // at 0, it ends on 2.
            temp_select_index_ = item_list_.Count - 1;
        }

        while (disabled_item_index.Contains(temp_select_index_))
        {
            //次のIndexへ
            temp_select_index_--;
            if (temp_select_index_ < 0)
            {
                temp_select_index_ = item_list_.Count - 1;
            }
        }

        RefleshDisp();
    }

    public void DecideExec()
    {
        // Nothing is committed without a cursor or on a disabled index. Otherwise the group gets
        // OnClick first, then the callback gets the index, then the group gets OnValueChanged.
        if (temp_select_index_ == -1) return;
        if (disabled_item_index.Contains(temp_select_index_)) return;
        select_index_ = temp_select_index_;
        SoundManager.Instance.PlaySE(MyApplication.Label.SE.CLICK);


        if (parent_buttonGroup)
        {
            parent_buttonGroup.OnClick(this);
        }

        if (on_changed_ != null) on_changed_(temp_select_index_);

        if (parent_buttonGroup)
        {
            parent_buttonGroup.OnValueChanged(this);
        }

        RefleshDisp();

    }
    /// <summary>
    /// Per item, the Text color is first set grey if disabled and white otherwise. The cursor item
    /// then shows its "Selected" image at full alpha while the others drop it to zero. Items
    /// without a Selected image mark the cursor by white text and the rest by grey text instead,
    /// and these must have a Text child. Text2 is visible only on the committed item.
    /// </summary>
    protected void RefleshDisp()
    {
        for (int i = 0; i < item_list_.Count; i++)
        {
            var item = item_list_[i];
            var select_image = item.transform.Find("Selected");
            var text_obj = item.transform.Find("Text");
            var text_obj2 = item.transform.Find("Text2");

            if (disabled_item_index.Contains(i))
            {
                if (text_obj)
                {
                    text_obj.GetComponent<TMPro.TextMeshProUGUI>().color = Color.gray;
                }
            }
            else
            {
                if (text_obj)
                {
                    text_obj.GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
                }
            }
            if (temp_select_index_ == i)
            {
                if (select_image && select_image.GetComponent<Image>())
                {
                    var col = select_image.GetComponent<Image>().color;
                    col.a = 1f;
                    select_image.GetComponent<Image>().color = col;
                }
                else
                {
                    text_obj.GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
                    if (text_obj2)
                    {
                        text_obj2.GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
                    }
                }
            }
            else
            {
                if (select_image && select_image.GetComponent<Image>())
                {
                    var col = select_image.GetComponent<Image>().color;
                    col.a = 0f;
                    select_image.GetComponent<Image>().color = col;
                }
                else
                {
                    text_obj.GetComponent<TMPro.TextMeshProUGUI>().color = Color.gray;
                    if (text_obj2)
                    {
                        text_obj2.GetComponent<TMPro.TextMeshProUGUI>().color = Color.gray;
                    }
                }
            }


            if (text_obj2)
            {
                if (select_index_ == i)
                {
                    text_obj2.GetComponent<TMPro.TextMeshProUGUI>().enabled = true;
                }
                else
                {
                    text_obj2.GetComponent<TMPro.TextMeshProUGUI>().enabled = false;
                }
            }
        }
    }

    bool disable_transition;

    // ハイライトステートにする
    public void SetHighlighted()
    {
        // Shows the Highlighted look instantly with interactable turned off, which also puts the
        // cursor back on the committed item when it was -1; SetAutoControl turns interactable back
        // on.
        InstantClearState();
        interactable = false;
        DoStateTransition(SelectionState.Highlighted, true);
        disable_transition = true;
    }

    // 通常ステートにする
    public void SetNormalstate()
    {
        // Like SetHighlighted but with Normal, so the cursor is cleared to -1 and item raycasts
        // are re-enabled when a cursor was set.
        InstantClearState();
        interactable = false;
        DoStateTransition(SelectionState.Normal, true);
        disable_transition = true;
    }

    public void SetAutoControl()
    {
        disable_transition = false;
        interactable = true;
    }

    /// <summary>
    /// Calls through SelectableInterface do not store the group; only the internal
    /// SetParentButtonGroup does.
    /// </summary>
    void SelectableInterface.SetParentButtonGroup(ButtonGroup button_group)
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
        return select_index_;
    }

    public GameObject GetItem(int index)
    {
        // Returns null for an index at or past the end of the item list.
        if (item_list_.Count <= index) return null;
        return item_list_[index];
    }
}
