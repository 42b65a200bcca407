/*
 * A BipedBase whose sel_XRAY command sets the global _BulletPos shader vector and toggles the
 * parts outline.
 */
using UnityEngine;

public class SoldierBase : BipedBase {


	public void sel_XRAY(){
		Shader.SetGlobalVector ("_BulletPos", transform.position + Vector3.up * 1.5f);
		partsManager.outlineEnabled = !partsManager.outlineEnabled;
	}







}
