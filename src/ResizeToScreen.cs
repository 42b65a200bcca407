/*
 * Holds a panel reference, and its OnEnable, also listed as the context-menu Test entry, does
 * nothing.
 */
using UnityEngine;

public class ResizeToScreen : MonoBehaviour
{
	public UIPanel myPanel;

	[ContextMenu("Test")]
	public void OnEnable()
	{
	}
	
	
}
