/*
 * One piece of a Fragmentable. The Fragmentable connects it when it breaks (PreFillConnections),
 * then moves it through the gib phase and the explosion phase; RestoreObject puts it back where it
 * was connected. Subclasses (PhysicsGib, CrepuscularGibs) add what each phase does.
 */
using UnityEngine;

/// <summary>
/// A piece of a breakable prop, moved through GibPhase by its Fragmentable.
/// </summary>
public class GibBase : MonoBehaviour
{
    /// <summary>
    /// The current phase of the break.
    /// </summary>
    [Header("GibBase (Readonly)")]
    public GibPhase myPhase = GibPhase.inactive;

    /// <summary>
    /// The prop this piece belongs to.
    /// </summary>
    public Fragmentable myFragmentable;

    /// <summary>
    /// Local position when connected, restored by RestoreObject.
    /// </summary>
    public Vector3 restLocalPosition;

    /// <summary>
    /// Local rotation when connected, restored by RestoreObject.
    /// </summary>
    public Quaternion restLocalRotation = Quaternion.identity;

    /// <summary>
    /// Local scale when connected, restored by RestoreObject.
    /// </summary>
    public Vector3 restLocalScale = Vector3.one;

    /// <summary>
    /// Connects this piece to its prop and remembers its resting local pose.
    /// </summary>
    public virtual void PreFillConnections(Fragmentable inParent)
    {
        myFragmentable = inParent;
        restLocalPosition = transform.localPosition;
        restLocalRotation = transform.localRotation;
        restLocalScale = transform.localScale;
    }

    /// <summary>
    /// Starts the first phase of the break (active).
    /// </summary>
    public virtual void ActivateGibMode()
    {
        myPhase = GibPhase.active;
    }

    /// <summary>
    /// Starts the explosion phase (phase2).
    /// </summary>
    public virtual void ActivateExplosionMode()
    {
        myPhase = GibPhase.phase2;
    }

    /// <summary>
    /// Ends the break (inactive) and puts the piece back in its resting pose.
    /// </summary>
    public virtual void RestoreObject()
    {
        myPhase = GibPhase.inactive;
        transform.localPosition = restLocalPosition;
        transform.localRotation = restLocalRotation;
        transform.localScale = restLocalScale;
    }
}
