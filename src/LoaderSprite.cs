/*
 * Builds a spinner by cloning a source petal numPetals times at even angles, each clone fainter
 * than the last, then hides the source. Every tickSpeed unscaled seconds, Update rotates the whole
 * object clockwise by just under one petal spacing.
 */
using UnityEngine;
using System.Collections.Generic;
public class LoaderSprite : MonoBehaviour {
	[Header("Public Members")]
	public float numPetals = 12;
	public float tickSpeed = 0.1f;
	public float subAlpha = 0.05f;
	public List<GameObject> petals = new List<GameObject>();
	public GameObject cloneSource;
	[Header("Debug (ReadOnly)")]
	public bool isDone;
	public float lastTickTime;
	
	private void Start(){
		for (int i = 0; i < numPetals; i++) {
			ClonePetal(cloneSource, (360f / numPetals));
		}
		cloneSource.gameObject.SetActive (false);
	}
	private void Update(){
		if (Time.unscaledTime > lastTickTime + tickSpeed) {
			lastTickTime = Time.unscaledTime;
			// With 12 petals the step is 30 × 0.98 = 29.4 degrees. Being slightly short of a full
			// spacing makes the pattern creep rather than look static.
			transform.localEulerAngles += new Vector3(0,0,( (360f / numPetals)*0.98f ) * -1f);
		}
	}


	public void ClonePetal( GameObject sourcePetal, float spacingDegrees ){
		float petalsSpawned = petals.Count; // cast to float
		GameObject tempPetal = (GameObject)GameObject.Instantiate (sourcePetal);
		tempPetal.transform.parent = sourcePetal.transform.parent;
		tempPetal.transform.position = sourcePetal.transform.position;
		tempPetal.transform.localScale = sourcePetal.transform.localScale;
		// The count before adding sets the angle, so petal n sits at n × spacing, for example
		// petal 3 of 12 at 90 degrees.
		tempPetal.transform.localEulerAngles = new Vector3(0,0,( petalsSpawned * spacingDegrees));
		tempPetal.name = "petal_" + petalsSpawned;
		// Fades by subAlpha per earlier petal, for example petal 11 with 0.05 loses 0.55. It needs
		// a UIWidget on the first child.
		tempPetal.transform.GetChild(0).GetComponent<UIWidget>().alpha -= (subAlpha * petalsSpawned);
		petals.Add (tempPetal);
	}
}
