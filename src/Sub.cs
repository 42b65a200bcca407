/*
 * One tier of a WeaponUpgrade: the renderer shown for that tier (or, for material-only upgrades,
 * just the material swapped onto WeaponUpgrade.materialOnlyTarget), an optional display name, and
 * how the tier is sold: for gold only, or as a shop product when shopItem is not NOTHING.
 */
using System;
using UnityEngine;

/// <summary>
/// A WeaponUpgrade tier. Authored in the weapon's inspector or made by WeaponUpgrade.SpawnPrefabs
/// from a SoloUpgrade; WeaponUpgrade.Initialize then calls InitClone once.
/// </summary>
[Serializable]
public class Sub
{
    /// <summary>The tier's renderer; null for tiers of material-only upgrades.</summary>
    public Renderer myObject;
    /// <summary>The tier's display name; empty falls back to the upgrade's name.</summary>
    public string name;
    /// <summary>The tier's own material; after InitClone a private copy the opacity fade can change.</summary>
    public Material myMaterial;
    /// <summary>The mesh the tier's renderer draws, cached by InitClone (null without one).</summary>
    public Mesh cachedSharedMesh;
    /// <summary>True when the tier can only be bought with gold.</summary>
    public bool goldOnly;
    /// <summary>The shop product that sells this tier; NOTHING when it is not sold in the shop.</summary>
    public DefaultItems shopItem = DefaultItems.NOTHING;

    /// <summary>
    /// Caches the renderer's mesh (from its MeshFilter, or the SkinnedMeshRenderer itself) and
    /// replaces myMaterial with a copy, taking the renderer's material when none was set, so
    /// fading one weapon's tier does not change the shared asset.
    /// </summary>
    public void InitClone()
    {
        if (myObject != null)
        {
            MeshFilter filter = myObject.GetComponent<MeshFilter>();
            SkinnedMeshRenderer skinned = myObject as SkinnedMeshRenderer;
            if (filter != null)
            {
                cachedSharedMesh = filter.sharedMesh;
            }
            else if (skinned != null)
            {
                cachedSharedMesh = skinned.sharedMesh;
            }

            if (myMaterial == null)
            {
                myMaterial = myObject.sharedMaterial;
            }
        }

        if (myMaterial != null)
        {
            myMaterial = new Material(myMaterial);
        }
    }
}
