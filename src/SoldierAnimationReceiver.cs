/*
 * Public Awake and three parameterless handlers, all with empty bodies, so calling any of them
 * does nothing.
 */
using UnityEngine;

public class SoldierAnimationReceiver : MonoBehaviour
{
	public void Awake ()
	{
		
	}

	public void OnChangeWeaponComplete ()
	{
		
	}

	public void OnChangeWeaponNewWeaponGrab ()
	{

	}



	public void OnBulletFireComplete ()
	{
	}
}
