/*
 * Every frame, enables only the icon whose list index equals the integer value of the in-game
 * camera's weapon type. Falls back to index 0 when there is no camera manager or no weapon.
 */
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
    int weaponType = 0;
    if (CameraManager.Instance != null)
    {
      if (CameraManager.Instance.cam_ingame.myWeapon != null)
      {
        weaponType = (int)CameraManager.Instance.cam_ingame.myWeapon.myWeaponType;
      }
    }

    for (int i = 0; i < weaponIcons.Count; i++)
    {
      weaponIcons[i].gameObject.SetActive(i == weaponType);
    }
  }
}
