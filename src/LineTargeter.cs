/*
 * Each frame copies two widgets' world positions into the line's target points so the line keeps
 * joining them.
 */
using UnityEngine;
public class LineTargeter : MonoBehaviour {
	public UIWidget fromWidget;
	public UIWidget toWidget;
	public NGUILINE myLine;

	public void Update(){
		myLine.targetPos1 = fromWidget.transform.position;
		myLine.targetPos2 = toWidget.transform.position;
	}
}
