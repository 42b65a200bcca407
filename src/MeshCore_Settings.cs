/*
 * Holds per-object data as plain public fields: the original layer, parent, name, tag and
 * position, a generation source with dimension and offset values plus flags for using them, and
 * lists of sub-part settings and meshes. The class has no logic; updateSubMeshes has no body.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshCore_Settings : MonoBehaviour {
	public bool showInternalValues;
	public bool addedProperly = false;
	public GameObject parentGroup;
	public int originalLayer;
	public Transform originalParent;
	public string originalName = "unset";
	public string originalTag = "unset";
	public bool isProcessed = false;
	public bool wasGenerated = false;
	public GameObject generatedSource = null;
	public Vector3 sourceDimension = Vector3.zero;
	public Vector3 sourceOffset = Vector3.zero;
	public bool useSourceDimensions = false;
	public bool useSourceOffset = false;

	public Vector3 originalPosition = Vector3.zero;

	public bool isSubPart = false;

	public List<MeshCore_Settings> subParts;

	public List<Mesh> subMeshes;

	public void updateSubMeshes(){
	}
}
