/*
 * Merges a list of skinned mesh renderers into one SkinnedMeshRenderer on a new child of the given
 * parent. The parent is moved to the origin with no rotation while the merge runs, and then put
 * back. This makes world-space matrices match the parent's local space. The parent's old pose is
 * held in the static lastPosition and lastRotation, so each Preserve call needs its own Restore
 * before the next Preserve. Bone weights are shifted to index into one concatenated bone list,
 * bind poses are rebuilt, and the source renderers are deactivated.
 */
using UnityEngine;
using System.Collections.Generic;


public class SkinnedMeshCombiner : MonoBehaviour
{
	public static Vector3 lastPosition = Vector3.zero;
	public static Quaternion lastRotation = Quaternion.identity;

	public static void PreservePositionAndOrientation(Transform inTransform)
	{	
		lastPosition = inTransform.position;
		lastRotation = inTransform.rotation;
		inTransform.position = Vector3.zero;
		inTransform.rotation = Quaternion.identity;
	}
	
	public static void RestorePositionAndOrientation(Transform inTransform)
	{
		inTransform.position = lastPosition;
		inTransform.rotation = lastRotation;
	}


	public static SkinnedMeshRenderer CombineSkinnedMeshes(Transform parentTransform, List<SkinnedMeshRenderer> smRenderers)
	{	
		PreservePositionAndOrientation(parentTransform);
		foreach(SkinnedMeshRenderer sm in smRenderers)
		{
			sm.gameObject.SetActive(true);
		}

		List<Transform> bones = new List<Transform>();
		List<BoneWeight> boneWeights = new List<BoneWeight>();
		List<CombineInstance> combineInstances = new List<CombineInstance>();
		int totalSubMeshes = 0; 
		foreach(SkinnedMeshRenderer sm in smRenderers)
		{
			totalSubMeshes += sm.sharedMesh.subMeshCount;
		}
		int[] meshIndices = new int[totalSubMeshes];

		int totalBones = 0;
		int currMeshIndices = 0;
		for(int i = 0; i < smRenderers.Count; i++)
		{
			SkinnedMeshRenderer smr = smRenderers[i];
			BoneWeight[] tempWeights = smr.sharedMesh.boneWeights;

			foreach(BoneWeight bw in tempWeights)
			{
				BoneWeight modWeight = bw;
				// Shifts each index past the bones of earlier renderers, for example bone 2 of the
				// second renderer becomes 12 when the first renderer has 10 bones.
				modWeight.boneIndex0 += totalBones;
				modWeight.boneIndex1 += totalBones;
				modWeight.boneIndex2 += totalBones;
				modWeight.boneIndex3 += totalBones;

				boneWeights.Add(modWeight);
			}

			// Added only after this renderer's weights are processed, so the first renderer's
			// indices are shifted by 0.
			totalBones += smr.bones.Length;
			foreach(Transform t in smr.bones)
			{
				bones.Add(t);
			}

			CombineInstance ci = new CombineInstance();
			ci.mesh = smr.sharedMesh;
			meshIndices[i] = ci.mesh.vertexCount;
			ci.transform = smr.transform.localToWorldMatrix;
			combineInstances.Add(ci);
			smr.gameObject.SetActive(false);
		}

		List<Matrix4x4> bindPoses = new List<Matrix4x4>();
		List<Transform> tempList = new List<Transform>();
		for(int i = 0; i < bones.Count; i++)
		{
			// Computed while the parent sits at the origin, so each bind pose relates the bone to
			// the combined object's space.
			bindPoses.Add(bones[i].worldToLocalMatrix * parentTransform.worldToLocalMatrix);
		}
		
		GameObject combinedSMRGO = new GameObject("combined SMR");
		combinedSMRGO.transform.parent = parentTransform;
		combinedSMRGO.transform.localPosition = Vector3.zero;
		combinedSMRGO.transform.localEulerAngles = Vector3.zero;
		combinedSMRGO.transform.localScale = Vector3.one;
		combinedSMRGO.layer = parentTransform.gameObject.layer;

		SkinnedMeshRenderer newSMR = combinedSMRGO.AddComponent<SkinnedMeshRenderer>();
		newSMR.sharedMesh = new Mesh();
		// Merges all submeshes into one and applies each instance's matrix, so a single material
		// slot is used from the first renderer's materials.
		newSMR.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
		newSMR.sharedMaterials = smRenderers[0].sharedMaterials;
		newSMR.bones = bones.ToArray();
		// CombineMeshes appends vertices in instance order, which is the same order the weights
		// were appended, so each weight lines up with its vertex.
		newSMR.sharedMesh.boneWeights = boneWeights.ToArray();
		newSMR.sharedMesh.bindposes = bindPoses.ToArray();
		newSMR.sharedMesh.RecalculateBounds();
		RestorePositionAndOrientation(parentTransform);
		return newSMR;
	}

}
