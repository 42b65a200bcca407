/*
 * Fills the child buttons in enum order with each augment type that can be activated and has
 * charges. For each such type it sets the button's type and shop item, then starts the button.
 * Buttons up to the count filled are enabled and the rest are disabled; this runs on every enable.
 */
using UnityEngine;

public class AugButtonSetup : MonoBehaviour
{
    public static AugButtonSetup lastInstance;
    public AugButton[] childButtons;


    void OnEnable()
    {
        UpdateButtons();
    }

    public void UpdateButtons()
    {
        var setupCounter = 0;

        for (int augTypeInt = 0; augTypeInt < (int)AugType.COUNT; augTypeInt++)
        {
            AugType augType = (AugType)augTypeInt;

            if (augType == AugType.none) continue;

            Augment aug = AugManager.Instance.DefaultAugForType(augType);
            if (!aug.canActivate)
            {
                continue;
            }

            if (InventoryManager.Instance.CountChargesForType(augType) <= 0)
            {
                continue;
            }

            // Assumes childButtons has at least as many entries as there are qualifying types.
            childButtons[setupCounter].myType = augType;
            // The shop item is found by parsing "<type>_ingame" into DefaultItems, so a type named
            // eagle maps to eagle_ingame. Enum.Parse throws if no such member exists.
            childButtons[setupCounter].myShopItem = (DefaultItems)System.Enum.Parse(typeof(DefaultItems), augType + "_ingame");
            childButtons[setupCounter].ManualStart();
            setupCounter++;
        }

        for (int buttonIndex = 0; buttonIndex < childButtons.Length; buttonIndex++)
        {
            if (buttonIndex < setupCounter)
            {
                childButtons[buttonIndex].gameObject.SetActive(true);
            }
            else
            {
                childButtons[buttonIndex].gameObject.SetActive(false);
            }
        }

    }


}
