/*
 * Publishes the most recently awakened instance, falling back to the Camera on the same object
 * when none is assigned.
 */
using UnityEngine;
public class LastUICam : MonoBehaviour
{
	public static LastUICam Instance;
	public Camera myCamera;
	public void Awake(){
		Instance = this;
		if (myCamera == null) {
			myCamera = GetComponent<Camera>();
		}
	}

}
