/*
 * Moves a bullet across the screen as a loading bar that survives scene loads, then destroys
 * itself. The target percent runs 0–50 from the intro's async menu progress and 50–100 from
 * SceneLoader's progress. Past 89.9% loaded it switches to zooming out toward 305. lerp_percent
 * eases toward the target and maps linearly between the left and right positions. The static
 * Finished flag is set when the outro completes.
 */
using UnityEngine;
public class LoadingBullet : MonoBehaviour {
	[Header("Public Members")]
	public Camera myCamera;
	public Transform bullet;
	[Header("Debug (ReadOnly)")]
	public float lerp_target;
	public float lerp_percent;
	public bool zoomingOut = false;
	public float bulletLeftPos = -82;
	public float bulletRightPos = 82;
	public float bulletOutroPos = 140;
	public float lerpSpeed = 2f;
	public static bool Finished = false;
	public void Awake(){
		Instance = this;
		DontDestroyOnLoad (this.gameObject);
		// The left edge is the screen's left at depth 20 minus 10 units, so the bullet starts just
		// off-screen.
		bulletLeftPos = myCamera.ScreenToWorldPoint (new Vector3 (0, 0.5f, 20)).x - 10;
		bulletRightPos = myCamera.ScreenToWorldPoint (new Vector3 (Screen.width, 0.5f, 20)).x;
	}

	public static LoadingBullet Instance = null;
	public void Update(){
		float outroPercent = 300f;
		if (zoomingOut) {
			lerp_target = outroPercent + 5;
		} else if ( SceneLoader.Instance != null && SceneLoader.Instance.isLoading) {
			// For example, 60% loaded gives 50 + 30 + 0.1 = 80.1.
			lerp_target = 50+(0.5f * SceneLoader.Instance.currentLoadedPercent) + 0.1f;
			if( SceneLoader.Instance.currentLoadedPercent > 89.9 ){
				zoomingOut = true;
			}
		} else if ( IntroLoader.Instance != null && IntroLoader.Instance.async_menu != null ){
			lerp_target = Mathf.CeilToInt(IntroLoader.Instance.async_menu.progress * 50);
		} else {
			lerp_target = 50;
		}
		lerp_percent += (lerp_target - lerp_percent) * Time.deltaTime * lerpSpeed * 0.5f;

		float lerpDest = bulletRightPos - bulletLeftPos;
		// 0 maps to the left position and 100 to the right. 300 lands two full spans past the
		// right edge, well off-screen.
		float moveVal = bulletLeftPos + (lerpDest * ( lerp_percent * 0.01f) );
		bullet.localPosition = new Vector3 (moveVal, bullet.localPosition.y, bullet.localPosition.z);
		// The outro target of 305 exceeds 300, so the eased value eventually crosses it and ends
		// the object.
		if (zoomingOut && lerp_percent >= outroPercent) {
			Finished = true;
			DestroyImmediate (this.gameObject);
		}
	}
}
