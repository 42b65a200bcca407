/*
 * Sets up a spawned effect in Start and destroys it later. Start retires the previous splatter
 * effect, schedules self-destruction after despawnTime, and, when a bullet camera exists, applies
 * the alignment, lighting, hiding and parenting flags. Update destroys the effect once the game is
 * in or returning to the menu, and any disable also destroys it.
 */
using UnityEngine;

public class ParticleBase : MonoBehaviour {

	[Header("Public Members")]
	public float despawnTime = 7.0f;
	public bool alignToBulletForward = false;
	public bool alignToBulletBackwards = false;
	public bool alignToProjector = false;
	public bool randomDirection = false;
	public bool destroyOnMainMenu = true;
	public bool parentToTarget = false;
	public bool despawnInBulletTime = false;
	public Light sequenceLight;
	public bool destroyOnNextSplatter = false;
	[Header ("Debug (Readonly)")]
	public float activatedTime = 0.0f;
	public Fragmentable myFragmentable;

	/// <summary>
	/// Keeps only one destroyOnNextSplatter effect alive: each new one destroys the previous one.
	/// </summary>
	public static ParticleBase singletonSplatter;

	private void SortingLayer()
	{
		ParticleSystem[] myPar = GetComponentsInChildren<ParticleSystem>();
		Debug.Log("Found " + myPar.Length + " systems.");
		foreach (ParticleSystem sys in myPar)
		{
		}
	}
		void Start ()
	{
		if (destroyOnNextSplatter)
		{
			if (singletonSplatter != null)
			{
				singletonSplatter.DeActivate();
			}
			singletonSplatter = this;
		}
		activatedTime = Time.unscaledTime;
		// A despawnTime of 0 means no timed despawn.
		if (despawnTime != 0.0f)
		{
			Invoke("DeActivate",despawnTime);
		}

		if (CameraManager.Instance != null )
		{
			if (CameraManager.Instance.cam_bullet != null)
			{
				if (sequenceLight != null)
				{
					sequenceLight.enabled = (CameraManager.Instance.currentMode == CamMode.BULLET);
				}
				

				if (alignToBulletForward)
				{
					Vector3 testVal = CameraManager.Instance.cam_bullet.flightNormal;
					// A zero flight normal would give no direction, so the effect points straight
					// down instead.
					transform.forward = testVal == Vector3.zero ? Vector3.down : testVal;
				}

				if (alignToBulletBackwards)
				{
					Vector3 testVal = CameraManager.Instance.cam_bullet.flightNormal * -1.0f;
					transform.forward = testVal == Vector3.zero ? Vector3.down : testVal;
				}

				// These checks run in order, so when several flags are set the last one wins; for
				// example, randomDirection overrides the other alignments.
				if (alignToProjector)
				{
					// Mixes 80% of the flight direction with 20% downward. Setting forward
					// normalizes the result.
					transform.forward = (CameraManager.Instance.cam_bullet.bulletFlightVector.normalized * 0.8f + Vector3.down*0.2f);
				}

				if (randomDirection)
				{
					transform.forward = UnityEngine.Random.onUnitSphere;
				}

				if (despawnInBulletTime && CameraManager.Instance.currentMode == CamMode.BULLET)
				{
					// Deactivating the object triggers OnDisable, which destroys the effect.
					gameObject.SetActive(false);
				}


				if (parentToTarget && CameraManager.Instance.cam_ingame.cachedCollider != null)
				{
					transform.parent = CameraManager.Instance.cam_ingame.cachedCollider.transform;
				}
			}
		}
	}

	public void Update()
	{
		if (destroyOnMainMenu)
		{
			if (GameState.isMenu || GameState.isReturningToMenu)
			{
				this.enabled = false;
				DestroyImmediate(this.gameObject);
			}
		}
	}

	public void DeActivate()
	{
		if (this.gameObject != null)
		{
			Destroy(this.gameObject);
		}
	}

	void OnDisable()
	{
		// Cancels the pending timed DeActivate and destroys the object, so any disable ends the
		// effect for good.
		CancelInvoke();
		DeActivate();
	}

}
