/*
 * Sets up a soldier's body renderers and switches its highlight looks. Awake spawns the weapon and
 * merges the body part renderers into one combined renderer, unless a character load is under way;
 * SetPartsArray first picks one mesh per body slot and then runs the same spawn-and-combine step.
 * UpdateSkin is the single path for the outline and killshot flags: it stores both, shows or hides
 * the skeleton, and swaps shaders, materials and render queues. It works on the combined renderer
 * once one exists, else on each part renderer. The context-menu methods drive the same paths by
 * hand.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartsManager : MonoBehaviour
{
	[Header("Public Members")]
	public BipedBase myBiped;
	
	[Header("Skins")]
	public SkinnedMeshRenderer r_ammoVest;
	public SkinnedMeshRenderer r_hands;
	public SkinnedMeshRenderer r_body;
	public SkinnedMeshRenderer r_head;
	public SkinnedMeshRenderer r_pants;
	public SkinnedMeshRenderer r_shoes;
	public Material outlineMaterial;
	public Shader killshotShader;
	public Shader regularShader;
	/// <summary>
	/// Set by CombineParts; while true, skin and skeleton changes go to the combined renderers
	/// instead of the separate parts.
	/// </summary>
	public bool hasCombinedParts;
	public SkinnedMeshRenderer combinedPartsRenderer;
	public SkinnedMeshRenderer combinedSkeletonRenderer;
	public bool includeWeaponSMR = false;
	public SkinnedMeshRenderer currentWeapon;
		
	public bool _OutlineEnabled;
	public bool _KillShotEnabled;
	
	[Header("Skeleton/Organ Bits")]
	public List<GameObject> parts_inside = new List<GameObject>();
	
	public List<Mesh> parts_ammoVest = new List<Mesh>();
	public List<Mesh> parts_hands = new List<Mesh>();
	public List<Mesh> parts_body = new List<Mesh>();
	public List<Mesh> parts_head = new List<Mesh>();
	public List<Mesh> parts_pants = new List<Mesh>();
	public List<Mesh> parts_shoes = new List<Mesh>();
	
	[Header("Debug (Readonly)")]
	public List<Mesh> activeMeshes = new List<Mesh>();

	/// <summary>
	/// When SoldierSpawner.isLoadingCharacter is true, nothing is combined here; combining then
	/// waits for a later SpawnWeaponAndCombine call, which SetPartsArray makes.
	/// </summary>
	void Awake()
	{
		if(!SoldierSpawner.isLoadingCharacter)
		{
			SpawnWeaponAndCombine();
		}
	}
	
	public void SpawnWeaponAndCombine()
	{
		myBiped.SpawnMyWeapon();
		if(myBiped.myWeapon != null)
		{
			includeWeaponSMR = true;
		}
		CombineParts();
	}
	
	
	/// <summary>
	/// Starts with outline and killshot both off, which also hides the skeleton.
	/// </summary>
	void Start()
	{
		UpdateSkin(false,false);
	}
	
	
	void Update ()
	{
	}
	
	/// <summary>
	/// Uses the combined skeleton renderer only if parts are combined and that renderer is
	/// assigned; otherwise toggles each inside part GameObject.
	/// </summary>
	public void SetSkeleton(bool inVal)
	{
		if(hasCombinedParts && combinedSkeletonRenderer != null)
		{
			combinedSkeletonRenderer.gameObject.SetActive(inVal);
		}
		else
		{
			foreach(GameObject g in parts_inside)
				g.SetActive(inVal);
		}
	}
	
	/// <summary>
	/// The setter passes the current killshot flag through UpdateSkin, so both flags are always
	/// stored and applied together.
	/// </summary>
	public bool outlineEnabled
	{
		set
		{
			UpdateSkin(value, _KillShotEnabled);
		}
		
		get
		{
			return _OutlineEnabled;
		}
	}
	
	public bool killshotEnabled
	{
		set
		{
			UpdateSkin(_OutlineEnabled, value);
		}
		
		get
		{
			return _KillShotEnabled;
		}
	}
	
	public void UpdateSkin(bool inOutline, bool inKillshot)
	{
		_OutlineEnabled = inOutline;
		_KillShotEnabled = inKillshot;
		
		// The skeleton is shown exactly when killshot is on, so turning killshot off hides it
		// again.
		SetSkeleton(_KillShotEnabled);
		
		bool highlight = (_KillShotEnabled || _OutlineEnabled);
		// 2000 is Unity's Geometry queue; 3010 draws after the Transparent queue (3000) starts, so
		// highlighted bodies draw after transparent objects.
		int materialLayer = highlight ? 3010 : 2000;

		if(hasCombinedParts && combinedPartsRenderer != null)
		{
			SetMat(combinedPartsRenderer, _KillShotEnabled ? killshotShader : regularShader, highlight, materialLayer);
		}
		else
		{
			foreach(SkinnedMeshRenderer smr in allSkinnedMeshRenderers)
				SetMat(smr, killshotEnabled ? killshotShader : regularShader, highlight, materialLayer);
			
		}
	}
	
	public void SetMat(SkinnedMeshRenderer inRenderer, Shader inShader, bool addOutlineMaterial, int materialLayer)
	{
		
		// If outline material, add it to the list
		if(addOutlineMaterial)
		{
			// Keeps only the first material and appends the outline material. Because the outline
			// material is shared, its render queue change applies to every renderer that uses it.
			inRenderer.sharedMaterials = new Material[]{inRenderer.sharedMaterials[0], outlineMaterial};
			outlineMaterial.renderQueue = materialLayer;
		}
		else
		{
			// Else, remove the outline material
			inRenderer.sharedMaterials = new Material[]{inRenderer.sharedMaterials[0]};
		}
		
		// Set shader
		inRenderer.material.shader = inShader;
		// Reading Renderer.material makes a per-renderer copy of the first material, so the shader
		// and queue change affects only this renderer.
		inRenderer.material.renderQueue = materialLayer;
	}
	
	
	public List<SkinnedMeshRenderer> allSkeletonRenderers
	{
		get
		{
			List<SkinnedMeshRenderer> skinnedMeshRenderers = new List<SkinnedMeshRenderer>();
			foreach(GameObject g in parts_inside)
			{
				SkinnedMeshRenderer foundRenderer = g.GetComponent<SkinnedMeshRenderer>();
				if(foundRenderer != null)
				{
					skinnedMeshRenderers.Add(foundRenderer);
				}
			}
			return skinnedMeshRenderers;
		}
	}
	
	
	
	/// <summary>
	/// Builds a new list on each call and covers hands, body, head, pants and shoes only. Callers
	/// loop over it, so the fields must be assigned.
	/// </summary>
	public List<SkinnedMeshRenderer> allSkinnedMeshRenderers
	{
		get
		{
			List<SkinnedMeshRenderer> skinnedMeshRenderers = new List<SkinnedMeshRenderer>();
			
			skinnedMeshRenderers.Add(r_hands);
			skinnedMeshRenderers.Add(r_body);
			skinnedMeshRenderers.Add(r_head);
			skinnedMeshRenderers.Add(r_pants);
			skinnedMeshRenderers.Add(r_shoes);
			
			return skinnedMeshRenderers;
		}
	}
	
	public List<Mesh> allSkins
	{
		get
		{
			List<Mesh> skins = new List<Mesh>();
			
			foreach(Mesh m in parts_hands)
				skins.Add(m);
			
			foreach(Mesh m in parts_body)
				skins.Add(m);
			
			foreach(Mesh m in parts_head)
				skins.Add(m);
			
			foreach(Mesh m in parts_pants)
				skins.Add(m);
			
			foreach(Mesh m in parts_shoes)
				skins.Add(m);
			
			return skins;
		}
	}
	
	/// <summary>
	/// Returns a random index from 0 to Count minus 1, since the int overload of Random.Range
	/// excludes the upper bound.
	/// </summary>
	public int max(List<Mesh> inVal)
	{
		return Random.Range(0,inVal.Count);
	}
	
	/// <summary>
	/// Wraps an index into range. For example, 7 with five meshes gives 2. The list must not be
	/// empty.
	/// </summary>
	public int safe(List<Mesh> inList, int inVal)
	{
		return inVal % inList.Count;
	}
	
	/// <summary>
	/// A value of -1 or lower picks a random mesh for that slot; any other value wraps into the
	/// list. For example, a headVal of 3 with two head meshes picks mesh 1.
	/// </summary>
	public void SetPartsArray(int ammoVal, int handsVal, int bodyVal, int headVal, int pantsVal, int shoesVal)
	{
		SetPartsArrayDestructive(r_hands, parts_hands, handsVal > -1 ? safe(parts_hands, handsVal) : max(parts_hands));
		SetPartsArrayDestructive(r_body, parts_body, bodyVal > -1 ? safe(parts_body, bodyVal) : max(parts_body));
		SetPartsArrayDestructive(r_head, parts_head, headVal > -1 ? safe(parts_head, headVal) : max(parts_head));
		SetPartsArrayDestructive(r_pants, parts_pants, pantsVal > -1 ? safe(parts_pants, pantsVal) : max(parts_pants));
		SetPartsArrayDestructive(r_shoes, parts_shoes, shoesVal > -1 ? safe(parts_shoes, shoesVal) : max(parts_shoes));
		
		// If parts were already combined, CombineParts only logs an error, so the new meshes do
		// not reach the combined renderer.
		SpawnWeaponAndCombine();
	}
	
	
	public void SetPartsArrayDestructive(SkinnedMeshRenderer inRenderer, List<Mesh> inList, int inVal)
	{
		inRenderer.sharedMesh = inList[inVal];
		
		inRenderer.gameObject.SetActive(true);
	}
	
	
	public void UpdatePartsOffScreen(bool inVal)
	{
		foreach(SkinnedMeshRenderer smr in allSkinnedMeshRenderers)
		{
			smr.updateWhenOffscreen = inVal;
		}
	}
	
	/// <summary>
	/// Sets hasCombinedParts before combining, so a second call is refused even if the first one
	/// produced no renderer.
	/// </summary>
	public void CombineParts()
	{
		if(hasCombinedParts)
		{
			Debug.LogError("PartsManager.CombineParts() - Already combined parts on object " + gameObject);
			return;
		}
		
		hasCombinedParts = true;
		
		List<SkinnedMeshRenderer> smrs = allSkinnedMeshRenderers;
		
		// Combine
		combinedPartsRenderer = SkinnedMeshCombiner.CombineSkinnedMeshes(transform, smrs);
	}
	
	public void HideParts()
	{
		foreach(SkinnedMeshRenderer smr in allSkinnedMeshRenderers)
			smr.enabled = false;
	}
	
	public void ShowParts()
	{
		foreach(SkinnedMeshRenderer smr in allSkinnedMeshRenderers)
			smr.enabled = true;
	}
	
	[ContextMenu("View Skeleton")]
	public void ViewSkeleton()
	{
		HideParts();
		SetSkeleton(true);
	}
	
	[ContextMenu("Hide Skeleton")]
	public void HideSkeleton()
	{
		ShowParts();
		SetSkeleton(false);
	}
	
	[ContextMenu("View All")]
	public void ViewAll()
	{
		// Index 0 of every list selects the first mesh of each slot.
		SetPartsArray(0,0,0,0,0,0);
		SetSkeleton(true);
	}
	
	[ContextMenu("Effects - Both")]
	public void dbgBothEffects()
	{
		outlineEnabled = true;
		killshotEnabled = true;
	}
	
	[ContextMenu("Effects - Outline")]
	public void dbgEffectsOutline()
	{
		outlineEnabled = !outlineEnabled;
	}
	
	[ContextMenu("Effects - Killshot")]
	public void dbgEffectsKillshot()
	{
		killshotEnabled = !killshotEnabled;
		
		// Gives shaders a global _BulletPos 1.5 units above this object's pivot.
		Shader.SetGlobalVector("_BulletPos", transform.position + Vector3.up * 1.5f);
	}
	
	[ContextMenu("Effects - None")]
	public void dbgEffectsNone()
	{
		outlineEnabled = false;
		killshotEnabled = false;
	}
}
