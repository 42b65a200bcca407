/*
 * Sends clicks, or presses of an optional key, on to the current IconContainer as a button type
 * and to ChestBase.lastInstance as a claim type.
 */
using UnityEngine;

public class InventoryButton : MonoBehaviour
{
    public InventoryButtonType myButtonType = InventoryButtonType.none;
    public ClaimButtonType myClaimType = ClaimButtonType.none;


    public KeyCode keyboardKey = KeyCode.None;

    public void Update()
    {
        if (keyboardKey != KeyCode.None && Input.GetKeyDown(keyboardKey))
        {
            OnClick();
        }
    }

    public void OnClick()
    {
        // Clicks are ignored while PopupManager is cancelling them.
        if (PopupManager.cancelClicks)
        {
            Debug.LogError("PopupManager is cancelling clicks..");
            return;
        }
        SoundManager.Instance.PlaySound(SoundID.swoosh);
        // At least one of the two types must be set for the click to do anything.
        if (myButtonType == InventoryButtonType.none && myClaimType == ClaimButtonType.none)
        {
            Debug.Log("Forgot to set default button type on me!" + base.gameObject);
        }
        else if (IconContainer.currentContainerInstance != null)
        {
            Debug.Log("Cliiick " + IconContainer.currentContainerInstance);
            // One click can fire both actions. The claim goes to ChestBase only when an
            // IconContainer exists.
            if (myButtonType != InventoryButtonType.none)
            {
                IconContainer.currentContainerInstance.ButtonClicked(myButtonType);
            }
            if (myClaimType != ClaimButtonType.none)
            {
                ChestBase.lastInstance.ButtonClicked(myClaimType);
            }
        }
        else
        {
            Debug.LogError("Couldn't find an instance of IconContainer!");
        }
    }


}
