/*
 * Same scheme as FenceCollider, but the two pivots lie along the local z axis, back and forward,
 * and use drag handles instead of world handles.
 */
using UnityEngine;

/// <summary>
/// Defines the 2 ends of a fence and its direction.
/// </summary>
public class OrthoFenceCollider : MonoBehaviour {
	[Header("Public Members")]
	public Vector3 zPivotBack = new Vector3(0,0.88f,-2.6f);
	public Vector3 zPivotForward = new Vector3(0,0.88f,2.6f);
	public Vector3 dragHandleBack = Vector3.back;
	public Vector3 dragHandleForward = Vector3.forward;
	
	#region Properties
	/// <summary>
	/// Writing a world position stores its local equivalent, so the pivot then moves with the
	/// object.
	/// </summary>
	public Vector3 worldPivotBack { get { return transform.TransformPoint(zPivotBack); } set { zPivotBack = transform.InverseTransformPoint(value);}}
	public Vector3 worldPivotForward { get { return transform.TransformPoint(zPivotForward); } set { zPivotForward = transform.InverseTransformPoint(value);}}
	public Vector3 localPivotBack { get { return zPivotBack; } set { zPivotBack = value;}}
	public Vector3 localPivotForward { get { return zPivotForward; } set { zPivotForward = value;}}
	#endregion	
}
