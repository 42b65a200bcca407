/*
 * Holds the two end points of a fence in local space and exposes them in world space through
 * TransformPoint, so world values follow the object's transform.
 */
using UnityEngine;

/// <summary>
/// Defines the 2 ends of a fence and its direction.
/// </summary>
public class FenceCollider : MonoBehaviour {
	[Header("Public Members")]
	public Vector3 zpivotLeft = new Vector3(-2.6f,0.88f,0);
	public Vector3 zpivotRight = new Vector3(2.6f,0.88f,0);
	public Vector3 worldHandleLeft = Vector3.left;
	public Vector3 worldHandleRight = Vector3.right;
	
	#region Properties
	/// <summary>
	/// Setting a world value converts it back into local space, so the stored point always stays
	/// relative to the transform.
	/// </summary>
	public Vector3 worldPivotLeft { get { return transform.TransformPoint(zpivotLeft); } set { zpivotLeft = transform.InverseTransformPoint(value);}}
	public Vector3 worldPivotRight { get { return transform.TransformPoint(zpivotRight); } set { zpivotRight = transform.InverseTransformPoint(value);}}
	public Vector3 localPivotLeft { get { return zpivotLeft; } set { zpivotLeft = value;}}
	public Vector3 localPivotRight { get { return zpivotRight; } set { zpivotRight = value;}}
	#endregion	
}
