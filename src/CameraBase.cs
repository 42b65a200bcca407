/*
 * Base class for each camera mode's controller. All of them drive the single camera owned by
 * CameraManager. ManualStart registers the controller as the active one, which reparents that
 * camera under GetCameraParent. It returns the controller so SetMode can chain activation onto it.
 * As a DamageTaker it ignores damage and death.
 */
using UnityEngine;

/// <summary>
/// ATTACH THIS TO THE CAMERA ITSELF, NOT THE ROOT OR WHATEVER.
/// </summary>
public class CameraBase : DamageTaker
{
    [Header("CameraBase (ReadOnly)")]
    public bool started = false;
    /// <summary>
    /// Always the shared CameraManager camera, not a Camera on this object.
    /// </summary>
    public Camera myCamera
    {
        get
        {
            return CameraManager.Instance.myCamera;
        }
    }
    /// <summary>
    /// Call before activating the object; SetMode chains .gameObject.SetActive(true) onto the
    /// returned instance.
    /// </summary>
    public virtual CameraBase ManualStart()
    {
        CameraManager.Instance.SetActiveCameraBase(this);
        started = true;
        return this;
    }
    /// <summary>
    /// Where the shared camera is parented when this controller becomes active; overrides may
    /// return another transform.
    /// </summary>
    public virtual Transform GetCameraParent()
    {
        return transform;
    }
    public virtual void OnDisable()
    {
        started = false;
    }

    public virtual void OnPress(bool isDown, DragSource inSource)
    {
        //nop
    }

    public virtual void OnDrag(Vector2 inDrag, DragSource inSource)
    {
        //nop
    }
    public virtual void OnMouseZoom(float delta, DragSource inSource)
    {
        //nop
    }

    public override void sel_Die()
    {
        //////////nop
    }

    public override void sel_DESPAWN()
    {
        /////////nop
    }

    public override void sel_RESPAWN()
    {
        //////// nop
    }

    /// <summary>
    /// Returns 0 damage and has no effect.
    /// </summary>
    public override float TakeDamageFromDamageSource(DamageTaker inDamageTakerSource, Vector3 sourcePoint, Vector3 targPoint, bool isHeadshot)
    {
        // we dont do damage.
        return 0f;
    }
}
