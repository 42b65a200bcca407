/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;


namespace CruncherPlugin
{
    public class CruncherRemover : MonoBehaviour
    {
    }
} // end namespace CruncherPlugin
