/*
 * Holds a weapon list header's widget, label and vertical line.
 */
using UnityEngine;

public class WeaponListHeader : MonoBehaviour {
	public UIWidget myWidget;
	public UILabel myLabel;
	public UISprite myVLine;
}
