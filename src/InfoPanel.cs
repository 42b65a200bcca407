/*
 * Declares an empty Unity component with no fields or behaviour.
 */
using UnityEngine.Advertisements;

using UnityEngine;

public class InfoPanel : MonoBehaviour
{
}
