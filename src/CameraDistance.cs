/*
 * Shows the in-game camera's distance over its maximum range, in orange when the distance exceeds
 * the range. The label is disabled on quick boot.
 */
using UnityEngine;

public class CameraDistance : MonoBehaviour
{
    public UILabel myLabel;
	
    public void Start()
    {
        if (QuickStats.quickBoot)
        {
            gameObject.SetActive(false);
        }
    }
	// Update is called once per frame
	void Update ()
    {
        if (CameraManager.Instance != null && CameraManager.Instance.cam_ingame != null)
        {
            var range = CameraManager.Instance.cam_ingame.GiveMeYourMaxRange();
            var distance = CameraManager.Instance.cam_ingame.GiveMeYourDistance();
            // The "###.#" format drops empty digits: 123.45 shows as "123.5" and 0.4 as ".4".
            myLabel.text = (distance > range ? "[FF6600]" : "[FFFFFF]") + distance.ToString("###.#") + "\n" + range.ToString("###.#");
        }
        else
        {
            myLabel.text = string.Empty;
        }


	}
}
