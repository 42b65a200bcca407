/*
 * Moves myCamera freely with keyboard input each frame and turns or pushes it from drag deltas
 * through OnDrag.
 */
using UnityEngine;

public class ShitDrag : MonoBehaviour {

	public Camera		myCamera;
	public float		baseMoveSpeed = 2f;

	public bool			doFollow = true;
	public float		xMul = 2f;
	public float 		yMul = 1f;

	// Use this for initialization
	void Start () {

		if (Camera.main) {

			// Zeroes pitch and roll of the main camera while keeping its yaw.
			Camera.main.transform.localEulerAngles = new Vector3 (0, Camera.main.transform.localEulerAngles.y, 0);

			if (Application.platform == RuntimePlatform.Android) {
				doFollow = false;

			}
		}
	}

	public Camera targetCamera{
		get{
			return myCamera;
		}
	}

	// Update is called once per frame
	void Update () {
		var realSpeed = baseMoveSpeed;

		if (Input.GetKey (KeyCode.LeftShift)) {
			realSpeed = baseMoveSpeed * 6f;
		}

		// Checked after Shift, so holding both gives the slow speed: with baseMoveSpeed 2, Shift
		// alone gives 12 and Control gives 0.66 units per second.
		if (Input.GetKey (KeyCode.LeftControl)) {
			realSpeed = baseMoveSpeed * 0.33f;
		}
		
		if (Input.GetKey (KeyCode.A)) {
			targetCamera.transform.position -= targetCamera.transform.right * realSpeed * Time.deltaTime;
		}

		if (Input.GetKey (KeyCode.D)) {
			targetCamera.transform.position += targetCamera.transform.right * realSpeed * Time.deltaTime;

		}

		if (Input.GetKey (KeyCode.W)) {
			targetCamera.transform.position += targetCamera.transform.forward * realSpeed * Time.deltaTime;

		}

		if (Input.GetKey (KeyCode.S)) {
			targetCamera.transform.position -= targetCamera.transform.forward * realSpeed * Time.deltaTime;

		}

		if (Input.GetKey (KeyCode.Q)) {
			targetCamera.transform.position -= targetCamera.transform.up * realSpeed * Time.deltaTime;

		}

		if (Input.GetKey (KeyCode.E)) {
			targetCamera.transform.position += targetCamera.transform.up * realSpeed * Time.deltaTime;

		}


	}

	/// <summary>
	/// Horizontal drag yaws the camera by xMul times the delta; vertical drag moves it along its
	/// forward axis by yMul times the delta, both scaled by frame time.
	/// </summary>
	public void OnDrag(Vector2 Delta){
		targetCamera.transform.localEulerAngles += Vector3.up * xMul * Delta.x * Time.deltaTime;
		targetCamera.transform.localPosition +=  targetCamera.transform.forward  * yMul * Delta.y * Time.deltaTime;
	}



}
