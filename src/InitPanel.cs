/*
 * Holds references to a panel and a widget; enabling does nothing.
 */
using UnityEngine.Advertisements;

using UnityEngine;

public class InitPanel : MonoBehaviour {
	public UIPanel myPanel;
	public UIWidget sourceWidget;

	public void OnEnable (){
	}

}
