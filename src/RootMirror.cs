using UnityEngine;

public class RootMirror : MonoBehaviour {
    public Transform targetTransform;

	// Update is called once per frame
	public void Update () {
        transform.position = targetTransform.position;
        transform.eulerAngles = targetTransform.eulerAngles;
	}
}
