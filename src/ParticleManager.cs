/*
 * A singleton that spawns effect prefabs by name. The name of an ExplosionGraphics value is
 * matched, ignoring case, against sourcePrefabs, and the first match is instantiated. The copy is
 * placed under the level blob (or the menu manager when there is none), moved to the position,
 * turned to face the active in-game or UI camera (falling back to Camera.main), and activated.
 * Wrapper methods then override the orientation or parent. SpawnProxy puts an effect in a source
 * object's place and returns that effect's Fragmentable.
 */
using UnityEngine;
using System.Collections.Generic;


public class ParticleManager : MonoBehaviour {

	/// <summary>
	/// The first instance to wake keeps this reference; later instances deactivate themselves.
	/// </summary>
	public static ParticleManager Instance;

	[Header ("Public Members")]
	public List<ParticleBase> sourcePrefabs = new List<ParticleBase>();
	
	public void Awake()
	{
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            this.gameObject.SetActive(false);
            return;
        }
    }

	public ParticleBase SpawnParticleWithUpVector(ExplosionGraphics prefabName, Vector3 inPosition, Vector3 upVector)
	{
		ParticleBase particle = SpawnParticle(prefabName, inPosition);
		// SpawnParticle returns null when no prefab matches, and this wrapper passes that null
		// back to the caller.
		if (particle != null)
		{
			particle.transform.up = upVector;
		}
		return particle;
	}

	public ParticleBase SpawnParticleOntoTarget(ExplosionGraphics prefabName, Transform targetTransform, Vector3 addOffset = new Vector3())
	{
		ParticleBase particle = SpawnParticle(prefabName, targetTransform.position + addOffset);
		// The parent is set after positioning, so the world position is kept. Zero local rotation
		// and unit scale then make the effect follow the target's orientation.
		particle.transform.parent = targetTransform;
		particle.transform.localEulerAngles = Vector3.zero;
		particle.transform.localScale = Vector3.one;
		return particle;
	}

	public ParticleBase SpawnParticleWithForwardVector(ExplosionGraphics prefabName, Vector3 inPosition, Vector3 forwardVector)
	{
		ParticleBase particle = SpawnParticle(prefabName, inPosition);
		particle.transform.forward = forwardVector;
		return particle;
	}

	public ParticleBase SpawnParticle(ExplosionGraphics prefabName, Vector3 inPosition)
	{
		return SpawnParticle(prefabName.ToString(), inPosition);
	}

	private ParticleBase SpawnParticle(string inName, Vector3 inPosition)
	{
		for (int i = 0; i < sourcePrefabs.Count; i++)
		{
			// Returns null when no prefab name matches.
			if (sourcePrefabs[i].name.ToLowerInvariant() == inName.ToLowerInvariant())
			{
				return SpawnParticle(sourcePrefabs[i], inPosition);
			}
		}		
		return null;
	}

	public ParticleBase SpawnParticle(ParticleBase sourceBase, Vector3 inPosition)
	{
		Transform particleParent;
		if (LevelBlob.Instance != null)
		{
			particleParent = LevelBlob.Instance.transform;
		}
		else
		{
			particleParent = MenuManager.Instance.transform;
		}

		Transform lookAtTarget;
		if (GameState.anyInGame)
		{
			if (CameraManager.Instance.myCamera != null)
			{
				lookAtTarget = CameraManager.Instance.myCamera.transform;
			}
			else
			{
				Debug.Log("Particle Manager couldn't find ingame camera!");
				lookAtTarget = Camera.main.transform;
			}
		}
		else
		{
			if (LastUICam.Instance != null)
			{
				lookAtTarget = LastUICam.Instance.transform;
			}
			else
			{
				Debug.Log("Particle Manager couldn't find a UI camera!");
				lookAtTarget = Camera.main.transform;
			}
		}
		ParticleBase particle = Instantiate(sourceBase.gameObject, particleParent).GetComponent<ParticleBase>();		
		particle.transform.position = inPosition;
		// Points the effect's forward axis at the camera. Wrappers that set up or forward
		// afterwards replace this orientation.
		particle.transform.LookAt(lookAtTarget);
		// Activation lets ParticleBase.Start run its setup on the new copy.
		particle.gameObject.SetActive(true);
		return particle;
	}

	public Fragmentable SpawnProxy(GameObject sourceObject, ExplosionGraphics prefabName)
	{
		return SpawnProxy(sourceObject, prefabName.ToString());
	}

	private Fragmentable SpawnProxy(GameObject sourceObject, string particleName)
	{
		Debug.Log("Attempting to spawn proxy " + particleName);
		ParticleBase particle = SpawnParticle(particleName, Vector3.zero);
		// The parent is set before the local rotation and scale are copied, so those values match
		// the source's space; the position is copied in world space.
		particle.transform.parent = sourceObject.transform.parent;
		particle.transform.position = sourceObject.transform.position;
		particle.transform.localEulerAngles = sourceObject.transform.localEulerAngles;
		particle.transform.localScale = sourceObject.transform.localScale;
		return particle.myFragmentable;
	}

}
