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

        for (int augTypeInt = 0; augTypeInt < 13; augTypeInt++)
        {
            AugType augTypeLet = (AugType)augTypeInt;

            if (augTypeLet == AugType.none) continue;

            Augment aug = AugManager.Instance.DefaultAugForType(augTypeLet);
            if (!aug.canActivate)
            {
                continue;
            }

            if (InventoryManager.Instance.CountChargesForType(augTypeLet) <= 0)
            {
                continue;
            }

            childButtons[setupCounter].myType = augTypeLet;
            childButtons[setupCounter].myShopItem = (DefaultItems)System.Enum.Parse(typeof(DefaultItems), augTypeLet + "_ingame");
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
