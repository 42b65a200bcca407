using System.Collections.Generic;
using UnityEngine;

public class WeaponSwitchIcon : MonoBehaviour
{
  public List<UISprite> weaponIcons;

  public void Start()
  {
    UpdateIcons();
  }

  public void Update()
  {
    UpdateIcons();
  }

  public void UpdateIcons()
  {
    int myType = 0;
    if (CameraManager.Instance != null)
    {
      if (CameraManager.Instance.cam_ingame.myWeapon != null)
      {
        myType = (int)CameraManager.Instance.cam_ingame.myWeapon.myWeaponType;
      }
    }

    for (int i = 0; i < weaponIcons.Count; i++)
    {
      weaponIcons[i].gameObject.SetActive(i == myType);
    }
  }
}
