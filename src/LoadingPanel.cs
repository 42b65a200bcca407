/*
 * Drives the loading and error panels from SceneLoader's current state and shows a random hint.
 * The hint text comes from the Header attribute on each HintStrings member. LoadingPanel picks a
 * hint on enable, then each frame sets panel visibility, slider, labels and hint visibility for
 * the state.
 */
using UnityEngine;

public static class HintStringsExtensions
{
	/// <summary>
	/// Each enum value passed must be a named member carrying a Header attribute; that header
	/// string is the hint.
	/// </summary>
	public static string text( this HintStrings inVal){
		System.Reflection.MemberInfo memInfo = inVal.GetType().GetField( inVal.ToString() );
		UnityEngine.HeaderAttribute[] atts = (UnityEngine.HeaderAttribute[])memInfo.GetCustomAttributes(typeof(UnityEngine.HeaderAttribute), false);
		return atts [0].header;
	}
}
public class LoadingPanel : MonoBehaviour
{
	[Header("Public Members")]
	public GameObject panel_Loading;
	public UISlider loadingSlider;
	public UILabel loadingLabel;
	public UILabel percentLabel;
	public UILabel hintLabel;

	public GameObject panel_Error;
	public UILabel errorLabel;

	public string GetRandomHint()
	{
		// COUNT is the exclusive upper bound, so it is never picked and every member below it
		// needs a Header.
		int hintIndex = UnityEngine.Random.Range (0, (int)HintStrings.COUNT);
		return ((HintStrings)hintIndex).text ();
	}
	public void OnEnable()
	{
		hintLabel.text = GetRandomHint ();
	}
	/// <summary>
	/// The state checks are independent ifs. States not listed leave the panel as the last matching
	/// state set it.
	/// </summary>
	public void Update(){
		if (SceneLoader.Instance.currentState == LoadState.none) {
			panel_Loading.gameObject.SetActive (true);
			loadingSlider.value = 0;
			loadingLabel.text = "Initialising...";
			percentLabel.text = "--/--";
			panel_Error.gameObject.SetActive (false);
			errorLabel.text = string.Empty;
			hintLabel.gameObject.SetActive (false);
		}


		if (SceneLoader.Instance.currentState == LoadState.UPDATING_BUNDLES) {
			panel_Loading.gameObject.SetActive (true);
			loadingSlider.value = 0.5f;
			loadingLabel.text = "Checking for updates...";
			percentLabel.text = formattedSliderValue;
			panel_Error.gameObject.SetActive (false);
			errorLabel.text = string.Empty;
			hintLabel.gameObject.SetActive (false);
		}

		// This state does not touch panel_Loading, so its visibility carries over from the
		// previous state. The download progress is treated as 0–1.
		if (SceneLoader.Instance.currentState == LoadState.LOADING_BUNDLE) {
			float percent =  AssetBundleLoadManager.instance.GetAssetBundleDownloadProgress( SceneLoader.Instance.lastLoadedPrefab.GetBundleString);
			loadingSlider.value = percent;
			loadingLabel.text = "Downloading...";
			percentLabel.text = formattedSliderValue;
			panel_Error.gameObject.SetActive (false);
			errorLabel.text = string.Empty;
			hintLabel.gameObject.SetActive (false);
		}
		if (SceneLoader.Instance.currentState == LoadState.BUNDLE_LOADING_FAILED) {
			panel_Loading.gameObject.SetActive (false);
			panel_Error.gameObject.SetActive (true);
			BundleState bundleState = AssetBundleLoadManager.instance.GetAssetBundleState (SceneLoader.Instance.lastLoadedPrefab.GetBundleString);
			// The error text is built from the bundle's state and name by SceneLoader.
			string errString = SceneLoader.Instance.GetErrorString(bundleState, SceneLoader.Instance.lastLoadedPrefab.GetBundleString);
			errorLabel.text = errString;
			hintLabel.gameObject.SetActive (false);
		}
		if (SceneLoader.Instance.currentState == LoadState.BUNDLE_LOADING_COMPLETE) {
			panel_Loading.gameObject.SetActive (true);
			loadingSlider.value = 1;
			loadingLabel.text = "DLC Complete";
			percentLabel.text = "100%";
			panel_Error.gameObject.SetActive (false);
			errorLabel.text = string.Empty;
			hintLabel.gameObject.SetActive (false);
		}

		if ( SceneLoader.Instance.currentState == LoadState.UNLOADING_LEVEL || SceneLoader.Instance.currentState == LoadState.LAUNCHING_LEVEL ) {
			panel_Loading.gameObject.SetActive (true);
			// currentLoadedPercent runs 0–100 and is scaled to the slider's 0–1, for example 45
			// becomes 0.45.
			loadingSlider.value = SceneLoader.Instance.currentLoadedPercent / 100.0f;
			loadingLabel.text = "Loading...";
			percentLabel.text = formattedSliderValue;
			panel_Error.gameObject.SetActive (false);
			errorLabel.text = string.Empty;
			hintLabel.gameObject.SetActive (true);
		}
	}

	public string formattedSliderValue
	{
		// For example, 0.5 gives "50 / 100", and 0.05 is padded to "05 / 100".
		get { return (loadingSlider.value * 100.0f).ToString("00") + " / 100"; }
	}
}
