/*
 * Marks a plain menu button; the widget and collider on its object do the work.
 */
using UnityEngine;

/// <summary>
/// A plain menu button, found by type so its widget and collider can be reached.
/// </summary>
public class GenericButton : MonoBehaviour
{
}
