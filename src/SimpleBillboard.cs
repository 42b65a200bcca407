using UnityEngine;

public class SimpleBillboard : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		if (Camera.main) {
			transform.LookAt (Camera.main.transform.position);
		}
	}
}
