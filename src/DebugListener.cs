/*
 * Acts as a first-come singleton: any later copy disables its own GameObject in Awake. It offers a
 * coroutine that steps the in-game camera zoom through a few fixed percentages, and a method that
 * adds a cube under the first NGUI root.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugListener : MonoBehaviour {
    public static DebugListener Instance = null;
    private int progressTest;
    public static int debugLevel = 0;

    public int tempChallengeID;

    public void Awake() {
        if(Instance == null) {
            Instance = this;
        }
        else {
            gameObject.SetActive(false);
            return;
        }
    }

    public IEnumerator BreakCamera() {
        CameraManager.Instance.cam_ingame.ZoomToPercent(0.01f);
        // These are scaled-time waits, so the sequence stalls while Time.timeScale is 0.
        yield return new WaitForSeconds(0.1f);

        CameraManager.Instance.cam_ingame.ZoomToPercent(0);

        yield return new WaitForSeconds(0.25f);
        CameraManager.Instance.cam_ingame.ZoomToPercent(0.025f);

        yield return new WaitForSeconds(0.1f);
        CameraManager.Instance.cam_ingame.ZoomToPercent(0.02f);
    }

    public void Update() {
    }

    public void NullCallback7() {

    }

    public void CubeAt(Vector3 inPos) {
        GameObject tempCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // The cube is placed in the UI root's local space at twice unit size and on the NGUI
        // layer.
        tempCube.transform.parent = UIRoot.list[0].transform;
        tempCube.transform.localPosition = inPos;
        tempCube.transform.localScale = Vector3.one * 2;
        tempCube.layer = (int)SetLayers.NGUI;
    }
}
