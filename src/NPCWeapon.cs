/*
 * Handles an NPC gun's laser and optional muzzle flash. Init creates the flash from its prefab
 * under the spawn point with a zero local pose, so Init must run before ManualStart for the flash
 * to be managed. ManualStart shows the laser and spawn point with the flash hidden, and Cleanup
 * hides everything again; Cleanup also runs when the object is disabled.
 */
using UnityEngine;
public class NPCWeapon : MonoBehaviour {

	[Header("Public Members")]
	public Laser laser;
	public Transform muzzleFlashSpawnPoint;
	public GameObject muzzleFlashPrefab;

	[Header("Optional")]
	public SkinnedMeshRenderer mySkinnedMeshRenderer;

	[Header("Debug (ReadOnly)")]
	public MuzzleFlash myMuzzleFlash;

	public void Init()
	{
		if (muzzleFlashPrefab != null)
		{
			myMuzzleFlash = Instantiate(muzzleFlashPrefab).GetComponent<MuzzleFlash>();
			myMuzzleFlash.transform.parent = muzzleFlashSpawnPoint.transform;
			myMuzzleFlash.transform.localEulerAngles = Vector3.zero;
			myMuzzleFlash.transform.localPosition = Vector3.zero;
		}
	}

	public void ManualStart()
	{
		laser.gameObject.SetActive(true);
		if (myMuzzleFlash != null)
		{
			myMuzzleFlash.gameObject.SetActive(false);
		}
		muzzleFlashSpawnPoint.gameObject.SetActive(true);
		gameObject.SetActive(true);
	}

	public void Cleanup()
	{
		laser.gameObject.SetActive(false);
		muzzleFlashSpawnPoint.gameObject.SetActive(false);
		if (myMuzzleFlash != null)
		{
			myMuzzleFlash.gameObject.SetActive(false);
		}
	}

	public void OnDisable()
	{
		Cleanup();
	}

}
