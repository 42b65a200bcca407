using UnityEngine;

public class InventoryButton : MonoBehaviour
{
    public InventoryButtonType myButtonType = InventoryButtonType.defaultClick;
    public ClaimButtonType myClaimType = ClaimButtonType.defaultClick;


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
        if (PopupManager.cancelClicks)
        {
            Debug.LogError("PopupManager is cancelling clicks..");
        }
        SoundManager.Instance.PlaySound(SoundID.swoosh);
        if (myButtonType == InventoryButtonType.defaultClick && myClaimType == ClaimButtonType.defaultClick)
        {
            Debug.Log("Forgot to set default button type on me!" + base.gameObject);
        }
        else if (IconContainer.currentContainerInstance != null)
        {
            Debug.Log("Cliiick " + IconContainer.currentContainerInstance);
            if (myButtonType != InventoryButtonType.defaultClick)
            {
                IconContainer.currentContainerInstance.ButtonClicked(myButtonType);
            }
            if (myClaimType != ClaimButtonType.defaultClick)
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
