/*
 * Drives a grid menu of child items named Item{x}_{y}. It keeps a pending cursor (temp_select_)
 * that input moves freely and a confirmed cursor (select_) that RefleshDisp clamps into the grid.
 * Keys, the scroll wheel, pointer focus and SelectItem change only the pending cursor. RefleshDisp
 * then raises the scroll callback for each edge crossed, clamps, redraws every item and copies the
 * confirmed cursor back. Selectable state changes play the select sound, notify an optional parent
 * ButtonGroup and may clear the selection when focus is lost.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;


public class MenuItemList : Selectable, SelectableInterface
{
    /// <summary>
    /// Items keyed by GetDictinaryKey(x, y); the dictionary is filled once in Start.
    /// </summary>
    private Dictionary<int, GameObject> item_list_ = new Dictionary<int, GameObject>();

    public delegate void OnDecideCallBack(int x, int y);
    public delegate void OnScrollCallBack(MoveDirection dir);

    /// <summary>
    /// Pending cursor; it may sit outside the grid or at -1 until RefleshDisp clamps it.
    /// </summary>
    private int temp_select_x_ = 0;
    private int temp_select_y_ = 0;
    /// <summary>
    /// Confirmed cursor; it is written only by RefleshDisp, after clamping.
    /// </summary>
    private int select_x_ = 0;
    private int select_y_ = 0;
    /// <summary>
    /// Largest column and row indices found in Start; they stay -1 while no item exists.
    /// </summary>
    private int max_x_ = -1;
    private int max_y_ = -1;

    GameObject lastFocusedObject;

    private OnDecideCallBack on_decide_ = null;

    private PS4InputModule inputModule;

    /// <summary>
    /// When false, losing focus keeps the cursor where it was instead of clearing it.
    /// </summary>
    private bool pos_reset_flag = true;

    private bool selection_cleared_ = false;

    private bool select_se_enabled_ = true;

    private OnScrollCallBack on_scroll_ = null;

    private ButtonGroup parent_buttonGroup = null;

    /// <summary>
    /// Previous state seen by DoStateTransition, used to play the sound only when leaving Normal.
    /// </summary>
    private UnityEngine.UI.Selectable.SelectionState last_state = UnityEngine.UI.Selectable.SelectionState.Normal;

    private bool first_select_flag_ = false;

    public void SetNoPosReset()
    {
        pos_reset_flag = false;
    }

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

    /// <summary>
    /// Packs a cell into one int: for example, (2, 5) gives 2005. UpdateMouseInput unpacks it with
    /// / 1000 and % 1000, which holds while y stays below 1000.
    /// </summary>
    private int GetDictinaryKey(int x, int y)
    {
        return x * 1000 + y;
    }

    protected override void Start()
    {
        base.Start();
        // Needs a GameObject named EventSystem that carries a PS4InputModule; UpdateMouseInput
        // asks it for the focused object every frame.
        inputModule = GameObject.Find("EventSystem").GetComponent<PS4InputModule>();

        // Scans up to 20×20 cells. The inner loop stops at the first missing row of a column, so
        // rows must run from 0 without gaps. A missing column does not stop later columns from
        // being found.
        for (int j = 0; j < 20; j++)
        {
            for (int k = 0; k < 20; k++)
            {
                Transform item = transform.Find("Item" + j.ToString() + "_" + k.ToString());
                if (!item)
                {
                    break;
                }
                item_list_.Add(GetDictinaryKey(j, k), item.gameObject);
                // The maxima are taken over all columns, so with ragged columns the bounds include
                // cells that have no item; RefleshDisp skips those cells.
                if (j > max_x_)
                {
                    max_x_ = j;
                }
                if (k > max_y_)
                {
                    max_y_ = k;
                }
            }
        }
        RefleshDisp();
    }

    public override void OnPointerDown( PointerEventData eventData ){
        base.OnPointerDown( eventData );
    }

    public override void OnPointerEnter( PointerEventData eventData ){
        base.OnPointerEnter( eventData );
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // The sound and the group notice fire only when entering Highlighted or Selected from
        // Normal, so switching between those two states is silent.
        if (state == SelectionState.Highlighted || state == SelectionState.Selected)
        {
            if (last_state == SelectionState.Normal)
            {
                if (select_se_enabled_)
                {
                    MyApplication.SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON, 0f, 1f, -1, false);
                }
               
               if (parent_buttonGroup)
               {
                   parent_buttonGroup.OnButtonSelected( this );
               }
            }
        }

        last_state = state;

        if(state == SelectionState.Highlighted || state == SelectionState.Selected )
        {
            selection_cleared_ = false;
            // Regaining focus puts the pending cursor back on the last confirmed cell.
            temp_select_x_ = select_x_;
            temp_select_y_ = select_y_;
        }
        else if( state == SelectionState.Normal  )
        {
            // Only Normal clears, and only when pos_reset_flag is set; Pressed and Disabled leave
            // both cursors untouched.
            if( pos_reset_flag )
            {
                temp_select_x_ = -1;
                temp_select_y_ = -1;
                selection_cleared_ = true;
            }
        }
        RefleshDisp();
        base.DoStateTransition(state, instant);
    }

    protected void Update()
    {
        RefleshDisp();

        // Submit decides only while this list is the selected object, not while it is merely
        // highlighted by the pointer.
        if (MyInput.GetButtonDown(MyInput.Label.Submit) && currentSelectionState == SelectionState.Selected)
        {
            DecideExec();
        }

        UpdateMouseInput();
    }

    protected void UpdateMouseInput()
    {
        // Wheel forward moves one row up and back moves one row down; going past an edge raises
        // the scroll callback in RefleshDisp.
        if (Input.GetAxis("Mouse ScrollWheel") > 0f) // forward
        {
            temp_select_y_--;
            RefleshDisp();
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f) // back
        {
            temp_select_y_++;
            RefleshDisp();
        }
        foreach (KeyValuePair<int, GameObject> kv in item_list_)
        {
            if(kv.Value== inputModule.CurrentFocusd())
            {
                GameObject selecteditem = null;
                // This is read before the SelectItem call below, so it holds the cell confirmed
                // before any focus change in this frame.
                if (item_list_.ContainsKey(GetDictinaryKey(select_x_, select_y_)))
                {
                    selecteditem = item_list_[GetDictinaryKey(select_x_, select_y_)];
                }
                if (lastFocusedObject != inputModule.CurrentFocusd())
                {
                    // When focus moves onto an item, that item is selected once, with the column
                    // and row decoded from its key.
                    SelectItem(kv.Key / 1000, kv.Key % 1000);
                }
                // A click decides only when the focused item was already selected before this
                // frame, so a click in the same frame that focus moves only selects.
                if (Input.GetMouseButtonDown(0))
                {
                    if (selecteditem != null)
                    {
                        if (selecteditem == inputModule.CurrentFocusd())
                        {
                            DecideExec();
                        }
                    }
                }
            }
        }

        // Updated after the loop so the comparisons above see the previous frame's focus.
        if (lastFocusedObject != inputModule.CurrentFocusd())
        {
            lastFocusedObject = inputModule.CurrentFocusd();
        }
    }
    
    internal void SetParentButtonGroup( ButtonGroup buttonGroup )
    {
        parent_buttonGroup = buttonGroup;
    }

    public override Selectable FindSelectableOnLeft()
    {
        // In Automatic navigation mode no neighbour is reported to the left or right; other modes
        // use the base lookup.
        if(navigation.mode==Navigation.Mode.Automatic)
        {
            return null;
        }
        return base.FindSelectableOnLeft();
    }

    public override Selectable FindSelectableOnRight()
    {
        if (navigation.mode == Navigation.Mode.Automatic)
        {
            return null;
        }
        return base.FindSelectableOnRight();
    }

    public void SetOnDecideCallback(OnDecideCallBack callback)
    {
        on_decide_ = callback;
    }

    public void SetScrollCallback(OnScrollCallBack callback)
    {
        on_scroll_ = callback;
    }

    public override void OnMove(AxisEventData eventData)
    {
        // An inactive or non-interactable list falls back to normal navigation. Otherwise
        // base.OnMove is not called, so moves stay inside this list.
        if (!this.IsActive() || !IsInteractable())
        {
            base.OnMove(eventData);
            return;
        }
        switch (eventData.moveDir)
        {
            case MoveDirection.Left:
                temp_select_x_--;
                break;
            case MoveDirection.Up:
                temp_select_y_--;
                break;
            case MoveDirection.Right:
                temp_select_x_++;
                break;
            case MoveDirection.Down:
                temp_select_y_++;
                break;
        }

        // This is also true when the move leaves the grid. For example, Up at row 0 gives -1: the
        // sound plays, then RefleshDisp raises Up and clamps back to row 0.
        if (temp_select_y_!=select_y_ || temp_select_x_!=select_x_)
        {
            MyApplication.SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON, 0f, 1f, -1, false);
        }
        RefleshDisp();
    }
    
    public void DecideExec()
    {
        if( select_x_ == -1 )
        {
            return;
        }
        if (select_y_ == -1)
        {
            return;
        }

        // Order: click sound, then the decide callback with the confirmed cell, then the parent
        // group's change notice.
        MyApplication.SoundManager.Instance.PlaySE( MyApplication.Label.SE.CLICK, 0f, 1f, -1, false );

        if (on_decide_ != null)
        {
            on_decide_.Invoke(select_x_, select_y_);
        }
        if( parent_buttonGroup)
        {
            parent_buttonGroup.OnValueChanged( this );
        }
        RefleshDisp();
    }

    public void SelectItem( int x, int y )
    {
        // Clearing the flag makes the cell show as selected even while the list is in the Normal
        // state.
        selection_cleared_ = false;
        temp_select_x_ = x;
        temp_select_y_ = y;

        if (temp_select_y_ != select_y_ || temp_select_x_ != select_x_)
        {
            MyApplication.SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON, 0f, 1f, -1, false);
        }
        RefleshDisp();
    }

    protected void RefleshDisp()
    {
        // Cleared when the list lost focus: back at the first item, shown unselected, and nothing scrolls
        bool cleared = pos_reset_flag && selection_cleared_;
        // Each axis is checked separately, so a pending cell past both a column edge and a row
        // edge raises two callbacks in one call.
        if (on_scroll_ != null && !cleared)
        {
            if (temp_select_x_ < 0)
            {
                on_scroll_.Invoke(MoveDirection.Left);
            }
            if (temp_select_x_ > max_x_)
            {
                on_scroll_.Invoke(MoveDirection.Right);
            }
            if (temp_select_y_ < 0)
            {
                on_scroll_.Invoke(MoveDirection.Up);
            }
            if (temp_select_y_ > max_y_)
            {
                on_scroll_.Invoke(MoveDirection.Down);
            }
        }
        // Example: with max_y_ = 4, a pending row of 5 raises Down and is then clamped to row 4.
        select_x_ = Mathf.Clamp(temp_select_x_, 0, max_x_);
        select_y_ = Mathf.Clamp(temp_select_y_, 0, max_y_);

        for (int j = 0; j <= max_x_; j++)
        {
            for (int k = 0; k <= max_y_; k++)
            {
                // Cells inside the bounds that have no item are skipped, so a confirmed cursor on
                // such a cell shows no item as selected.
                if (item_list_.ContainsKey(GetDictinaryKey(j,k)))
                {
                    GameObject item = item_list_[GetDictinaryKey(j, k)];

                    Transform selected = item.transform.Find("Selected");
                    CanvasGroup canvasGroup = item.GetComponent<CanvasGroup>();
                    Transform highlight = item.transform.Find("Text");
                    Transform glow = item.transform.Find("Text2");

                    if ((j == select_x_) && (k == select_y_) && !cleared)
                    {
                        // Items with a Selected image show selection through its alpha; items
                        // without one recolour their Text and Text2 labels instead.
                        if (selected && selected.GetComponent<UnityEngine.UI.Image>())
                        {
                            Color col = selected.GetComponent<UnityEngine.UI.Image>().color;
                            col.a = 1f;
                            selected.GetComponent<UnityEngine.UI.Image>().color = col;
                        }
                        else
                        {
                            if (highlight)
                                highlight.GetComponent<TextMeshProUGUI>().color = Color.white;
                            if (glow)
                                glow.GetComponent<TextMeshProUGUI>().color = Color.white;
                        }

                        if (canvasGroup)
                        {
                            canvasGroup.alpha = 1f;
                        }
                    }
                    else
                    {
                        if (selected && selected.GetComponent<UnityEngine.UI.Image>())
                        {
                            Color col = selected.GetComponent<UnityEngine.UI.Image>().color;

                            col.a = 0f;
                            selected.GetComponent<UnityEngine.UI.Image>().color = col;
                        }
                        else
                        {
                            if (highlight)
                                highlight.GetComponent<TextMeshProUGUI>().color = Color.gray;
                            if (glow)
                                glow.GetComponent<TextMeshProUGUI>().color = Color.gray;
                        }

                        if (canvasGroup)
                        {
                            canvasGroup.alpha = 0.5f;
                        }
                    }

                    // Text2 is shown only on the selected cell.
                    if (glow)
                    {
                        if (j == select_x_ && k == select_y_ && !cleared)
                        {
                            glow.GetComponent<TextMeshProUGUI>().enabled = true;
                        }
                        else
                        {
                            glow.GetComponent<TextMeshProUGUI>().enabled = false;
                        }
                    }
                }
            }
        }
        // Copying back keeps the pending cursor inside the grid, so the next move starts from a
        // real cell rather than from wherever input pushed it.
        temp_select_x_ = select_x_;
        temp_select_y_ = select_y_;
    }
    
    private bool disable_transition = false;

    public void SetHighlighted()
    {
        // Forces a look while the list takes no input; entering Highlighted from Normal still
        // plays the sound and notifies the parent group.
        base.InstantClearState();
        this.interactable = false;
        DoStateTransition(SelectionState.Highlighted, true);
        disable_transition = true;
    }

    public void SetNormalstate()
    {
        // With pos_reset_flag set, forcing Normal also clears the selection.
        base.InstantClearState();
        this.interactable = false;
        DoStateTransition(SelectionState.Normal, true);
        disable_transition = true;
    }

    public void SetAutoControl()
    {
        disable_transition = false;
        // The select sound is off while interactable is switched back on, so a transition raised
        // by that change stays silent.
        SetSelectSEEnabled(false);
        this.interactable = true;
        SetSelectSEEnabled(true);
    }

    /// <summary>
    /// Calls through the interface leave the parent group unset; only the internal
    /// SetParentButtonGroup stores it.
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

    /// <summary>
    /// Returns null for cells that have no item.
    /// </summary>
    public GameObject GetItemObject(int x, int y)
    {
        if (!item_list_.ContainsKey(GetDictinaryKey(x, y)))
        {
            return null;
        }
        return item_list_[GetDictinaryKey(x, y)];
    }

    override public void Select()
    {
        base.Select();
    }

    public float GetValue()
    {
        // Packs the row first, unlike GetDictinaryKey: x = 2, y = 5 gives 5002, while the key is
        // 2005.
        return select_y_ * 1000 + select_x_;
    }
    public int GetSelectX()
    {
        return select_x_;
    }

    public int GetSelectY()
    {
        return select_y_;
    }
}
