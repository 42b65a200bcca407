/*
 * Holds a renderer and a name string set in the Inspector, with no behavior of its own.
 */
using UnityEngine;

public class SoloUpgrade : MonoBehaviour
{
	public Renderer myRenderer;
	public string myName = "UNSET";
}
