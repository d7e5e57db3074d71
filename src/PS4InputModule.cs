/*
 * Extends the Input System UI module. It can report the object under the mouse, and it swaps the
 * gamepad Submit and Cancel buttons according to a user data flag. Update reads the flag every
 * frame. SetSubmitSwapFlag changes the binding overrides only when the flag changes, or on the
 * first call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

public class PS4InputModule : InputSystemUIInputModule
{
    private bool isFirstSettingExec = false;
    private bool isSwapped = false;

    public override void Process()
    {
        base.Process();
    }

    public GameObject CurrentFocusd()
    {
        // Raycasts from the mouse position through the current EventSystem and returns the first
        // hit in the result list, or null when nothing is hit.
        var pointer   = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        var raycastResults  = new List<RaycastResult>();

        EventSystem.current.RaycastAll(pointer, raycastResults);
        if (raycastResults.Count > 0)
        {
            foreach (var go in raycastResults)
            {
                return go.gameObject;
            }
        }

        return null;
    }
    private void Start()
    {
    }
    private void Update()
    {
        SetSubmitSwapFlag(SingletonMonoBehaviour<MyApplication.UserData>.Instance.GetFlag(MyApplication.UserData.Flags.SWAP_DECIDE_BUTTON_FOR_EN));
    }
    public void SetSubmitSwapFlag(bool swapped)
    {
        // isFirstSettingExec makes the first call apply its state even when swapped is false.
        if (isSwapped != swapped || !isFirstSettingExec)
        {
            var submitAction = actionsAsset.FindAction("UI/Submit");
            var cancelAction = actionsAsset.FindAction("UI/Cancel");
            // When swapped, Submit is bound from buttonEast to buttonSouth and Cancel from
            // buttonSouth to buttonEast. When not swapped, these overrides are removed.
            var submitBinding = new InputBinding
            {
                path = "<Gamepad>/buttonEast",
                overridePath = "<Gamepad>/buttonSouth"
            };
            var cancelBinding = new InputBinding
            {
                path = "<Gamepad>/buttonSouth",
                overridePath = "<Gamepad>/buttonEast"
            };
            isFirstSettingExec = true;
            isSwapped = swapped;
            if (isSwapped)
            {
                submitAction.ApplyBindingOverride(submitBinding);
                cancelAction.ApplyBindingOverride(cancelBinding);
            }
            else
            {
                submitAction.RemoveBindingOverride(submitBinding);
                cancelAction.RemoveBindingOverride(cancelBinding);
            }
        }
    }
}
