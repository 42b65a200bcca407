/*
 * Keeps one shared MonoBehaviour that finds, caches and loads Unity asset bundles, and records a
 * BundleData entry per bundle name (bundle, state, download progress) in assetBundleData. Awake
 * picks the base URL and loads version info. A decrypted copy saved in PlayerPrefs is used first
 * if present, and a web request then replaces and re-saves it when it succeeds. CacheAssetBundle
 * and LoadAssetBundle are coroutines that each try StreamingAssets, then the Unity cache keyed by
 * a hash of the bundle's lastmod, then a download gated by network reachability. Callers poll
 * GetAssetBundleState and GetAssetBundleDownloadProgress for the outcome. The debug flags inject
 * failures, delays and fake network conditions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class AssetBundleLoadManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later instance removes its own component and leaves this one in
	/// place.
	/// </summary>
	public static AssetBundleLoadManager instance;

	// Editor
	[Header("Behaviour Debugging")]
	public bool debugDontLoadAnyBundles = false;
	/// <summary>
	/// The failure flags append "_debug_broken" to the request URL, and the version-info corrupt
	/// flag requests simulatedCorruptFilePath instead. The mobile-data and no-connection flags
	/// override the Application.internetReachability checks.
	/// </summary>
	public bool debugSimulateVersionInfoFailure = false;
	public bool debugSimulateBundleWebFailure = false;
	public bool debugSimulateVersionInfoCorrupt = false;
	public bool debugSimulateBundleWebCorrupt = false;
	public bool debugSimulateMobileData = false;
	public bool debugSimulateNoConnection = false;
	public bool debugSimulateSlowConnection = false;
	public bool debugLogDownloads = false;

	// Network statistics
	[Header("Network Statistics")]
	public ulong bytesDownloaded = 0uL;
	public ulong bytesUploaded = 0uL;
	/// <summary>
	/// Raised before a request is awaited and lowered after the optional debug delay, so a
	/// simulated slow connection still counts as an active download.
	/// </summary>
	public int activeDownloads = 0;

	// Information
	public Dictionary<string, BundleData> assetBundleData = new Dictionary<string, BundleData>();
	/// <summary>
	/// Stays null until a local or web copy loads; GetBundleVersion and GetBundleSize then return
	/// 0.
	/// </summary>
	private AssetBundleVersionInfo bundleVersionInfo;
	/// <summary>
	/// The bundle coroutines wait while this is PENDING. Failure paths only turn PENDING into
	/// FAILED, so a SUCCESSFUL status from the local copy survives a failed web refresh.
	/// </summary>
	private BundleVersionState bundleVersionStatus;

	private string baseURL;
	public string debugOverrideBaseURL = string.Empty;

	private string playerPrefsKey = "AssetBundleVersionInfo";
	private string simulatedCorruptFilePath = "https://data.studio.example/development/SimulatedCorruptBundle";


	public BundleVersionState GetBundleVersionStatus()
	{
		return bundleVersionStatus;
	}

	private void Awake()
	{
		if (instance)
		{
			Destroy(this);
			return;
		}
		instance = this;

		// The base URL ends in a slash, and bundle names and the version script are appended to it
		// directly.
		baseURL = (debugOverrideBaseURL != string.Empty) ? debugOverrideBaseURL : "https://data.studio.example/assetbundles/" + Application.identifier + "/";

		LoadVersionInfo();
	}

	/// <summary>
	/// A saved copy marks the version info SUCCESSFUL at once, so bundle loads need not wait for
	/// the network. The web request still starts and overwrites the copy if it succeeds.
	/// </summary>
	void LoadVersionInfo()
	{
		// LOCAL
		if (PlayerPrefs.HasKey(playerPrefsKey))
		{
			bundleVersionInfo = (AssetBundleVersionInfo) SaveDataManager.Instance.DecryptString( PlayerPrefs.GetString(playerPrefsKey, string.Empty), new AssetBundleVersionInfo() ); 	// Load from local device storage if available
			bundleVersionStatus = BundleVersionState.SUCCESSFUL;
		}

		// WEB
		StartCoroutine(GetAssetBundleVersionInfo());																													// Load from web
	}

	void SaveVersionInfo()
	{
		PlayerPrefs.SetString(playerPrefsKey, SaveDataManager.Instance.EncryptData( bundleVersionInfo ) );
	}

	/// <summary>
	/// Fetches JSON from baseURL plus the script name. A parsed result is stored, saved and marked
	/// SUCCESSFUL; an unreachable network, a failed request or a parse error only sets FAILED if
	/// the status is still PENDING.
	/// </summary>
	public IEnumerator GetAssetBundleVersionInfo(string versionInfoScript = "bundle_version_info.php")
	{
		string wantedWebPath = baseURL + versionInfoScript;
		
		if (!debugSimulateNoConnection && Application.internetReachability != NetworkReachability.NotReachable)
		{
			UnityWebRequest getBundleInfoRequest = UnityWebRequest.Get( debugSimulateVersionInfoCorrupt ? simulatedCorruptFilePath : (wantedWebPath + (debugSimulateVersionInfoFailure ? "_debug_broken" : string.Empty)) );
			UnityWebRequestAsyncOperation sendGetBundleInfoRequest = getBundleInfoRequest.SendWebRequest();

			// Execute and loop while waiting for the request result.
			activeDownloads += 1;
			// The wait ends when the request reports done or its progress reaches 1.
			while (!sendGetBundleInfoRequest.isDone && sendGetBundleInfoRequest.progress < 1.0f)
			{
				yield return null;
			}

			// Debug delay
			if (debugSimulateSlowConnection)
			{
				yield return new WaitForSecondsRealtime( UnityEngine.Random.Range( 2f , 10f ) );
			}
			activeDownloads -= 1;

			// Final checks
			bool didFinishLoadingSuccessfully = (!getBundleInfoRequest.isHttpError && !getBundleInfoRequest.isNetworkError && string.IsNullOrEmpty(getBundleInfoRequest.error));
			if (didFinishLoadingSuccessfully)
			{
				try
				{
					// Only the ArgumentException that JsonUtility throws for invalid JSON is
					// caught, and SaveVersionInfo runs only after parsing succeeds.
					bundleVersionInfo = JsonUtility.FromJson<AssetBundleVersionInfo>(getBundleInfoRequest.downloadHandler.text);
					SaveVersionInfo();
					bundleVersionStatus = BundleVersionState.SUCCESSFUL;
				}
				catch (ArgumentException)
				{
					if (bundleVersionStatus == BundleVersionState.PENDING)
					{
						bundleVersionStatus = BundleVersionState.FAILED;
					}
				}
			}
			else
			{
				// Uh oh. Game may need to halt without bundles.
				Debug.LogError("Failed to get bundle info! Error: " + getBundleInfoRequest.error);
				GoogleAnalytics.Instance.LogError("Failed to get bundle info! Error : " + getBundleInfoRequest.error,false);

				if (bundleVersionStatus == BundleVersionState.PENDING)
				{
					bundleVersionStatus = BundleVersionState.FAILED;
				}
			}

			// Byte totals are added whether the request succeeded or failed.
			bytesDownloaded += getBundleInfoRequest.downloadedBytes;
			bytesUploaded += getBundleInfoRequest.uploadedBytes;
			getBundleInfoRequest.Dispose();
		}
		else
		{
			if (bundleVersionStatus == BundleVersionState.PENDING)
			{
				bundleVersionStatus = BundleVersionState.FAILED;
			}
		}
	}

	/// <summary>
	/// Scans response in order and returns the lastmod of the first entry whose name matches. It
	/// returns 0 when no info has loaded or no entry matches.
	/// </summary>
	public long GetBundleVersion(string bundleName)
	{
		if (bundleVersionInfo != null)
		{
			foreach (AssetBundleVersionInfoFile file in bundleVersionInfo.response)
			{
				if (file.name == bundleName)
				{
					return file.lastmod;
				}
			}
		}

		return 0;
	}

	public int GetBundleSize(string bundleName)
	{
		if (bundleVersionInfo != null)
		{
			foreach (AssetBundleVersionInfoFile file in bundleVersionInfo.response)
			{
				if (file.name == bundleName)
				{
					return file.filesize;
				}
			}
		}

		return 0;
	}

	/// <summary>
	/// Makes sure a bundle can be read locally without keeping it loaded: the state ends as SUCCESS
	/// if the bundle is in StreamingAssets, is already cached, or downloads into the cache.
	/// Otherwise the state ends as a FAILED_* value.
	/// </summary>
	public IEnumerator CacheAssetBundle(string bundleName, bool allowMobileNetworkDownload = false)
	{
		if (debugDontLoadAnyBundles)
		{
			yield break;
		}

		// A PENDING entry means another coroutine is working on this bundle. Unknown names read as
		// FAILED_UNKNOWN_ERROR and so go ahead.
		if (GetAssetBundleState(bundleName) == BundleState.PENDING)
		{
			// Can't cache what is already pending
			yield break;
		}

		SetBundleState(bundleName, BundleState.PENDING);

		// FIRST - Try to find the file in streaming assets (will work for offline, apk game files are stored here, maybe an older build)
		string wantedStreamingAssetsPath = Path.Combine(Application.streamingAssetsPath, bundleName);

		bool bundleExistsInStreamingAssets = false;
		// StreamingAssets is probed through a UnityWebRequest, and the request is disposed without
		// taking its content, since this method only checks that the bundle exists.
		UnityWebRequest streamingAssetsRequest = UnityWebRequestAssetBundle.GetAssetBundle(wantedStreamingAssetsPath);
		UnityWebRequestAsyncOperation sendStreamingAssetRequest = streamingAssetsRequest.SendWebRequest();
		while (!sendStreamingAssetRequest.isDone)
		{
			yield return null;
		}

		if (!streamingAssetsRequest.isHttpError && !streamingAssetsRequest.isNetworkError)
		{
			bundleExistsInStreamingAssets = true;

			if (debugLogDownloads)
			{
				Debug.Log("Bundle: " + bundleName + " exists in game files!");
			}
		}
		else
		{
			if (debugLogDownloads)
			{
				Debug.Log("Bundle: " + bundleName + " does not exist in game files!");
			}
		}

		streamingAssetsRequest.Dispose();

		// SECOND / THIRD - Try to find the file in cache, web if not
		if (!bundleExistsInStreamingAssets)
		{
			// Waits until the cache system is ready and the version info has settled, so the hash
			// below uses the real lastmod and not the default 0.
			while (!Caching.ready || bundleVersionStatus == BundleVersionState.PENDING)
			{
				yield return null;
			}

			string wantedWebPath = baseURL + bundleName;
			// The hash is built from the decimal text of lastmod, e.g. 1700000000 gives
			// Hash128.Compute("1700000000"). A changed lastmod gives a new hash, so an older
			// cached copy no longer matches.
			Hash128 versionHash = Hash128.Compute(GetBundleVersion(bundleName).ToString());
			if (Caching.IsVersionCached(wantedWebPath, versionHash))
			{
				if (debugLogDownloads)
				{
					Debug.Log("Bundle: " + bundleName + " exists in cache!");
				}
			}
			else
			{
				if (debugLogDownloads)
				{
					Debug.Log("Bundle: " + bundleName + " needs to be downloaded from webserver!");
				}

				// First, check that we do have access to actual files in cache/web so we can try to load them instead
				if (!debugSimulateNoConnection && ( (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork && !debugSimulateMobileData) || ((Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || debugSimulateMobileData) && allowMobileNetworkDownload)))
				{
					// A download is attempted only on a LAN without simulated mobile data, or on
					// carrier data (real or simulated) when allowMobileNetworkDownload is true,
					// and never while no connection is simulated.
					UnityWebRequest downloadRequest = UnityWebRequestAssetBundle.GetAssetBundle(wantedWebPath + (debugSimulateBundleWebFailure ? "_debug_broken" : string.Empty), versionHash);
					UnityWebRequestAsyncOperation sendDownloadRequest = downloadRequest.SendWebRequest();

					// Execute and loop while waiting for the request result.
					activeDownloads += 1;
					while (!sendDownloadRequest.isDone && sendDownloadRequest.progress < 1.0f)
					{
						SetBundleDownloadProgress(bundleName, sendDownloadRequest.progress);
						yield return null;
					}

					// Debug delay
					if (debugSimulateSlowConnection)
					{
						yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(2f, 10f));
					}
					activeDownloads -= 1;

					// Final checks
					bool didFinishLoadingSuccessfully = (!downloadRequest.isHttpError && !downloadRequest.isNetworkError && string.IsNullOrEmpty(downloadRequest.error));
					if (didFinishLoadingSuccessfully)
					{
						// The bundle is in cache now, clear any other cached versions from that bundle.
						Caching.ClearOtherCachedVersions(bundleName, versionHash);
					}
					else
					{
						Debug.LogError("Download request failed for " + wantedWebPath + " with error: " + downloadRequest.error);
						GoogleAnalytics.Instance.LogError("Download request failed for " + wantedWebPath + " with error: " + downloadRequest.error, false);

						// The detailed failure state comes from GetBundleErrorState, and the yield
						// break below stops SUCCESS being set at the end.
						SetBundleState(bundleName, GetBundleErrorState(downloadRequest.isHttpError, downloadRequest.isNetworkError, downloadRequest.isDone, downloadRequest.downloadProgress));
					}

					bytesDownloaded += downloadRequest.downloadedBytes;
					bytesUploaded += downloadRequest.uploadedBytes;
					downloadRequest.Dispose();
					if (!didFinishLoadingSuccessfully) yield break;
				}
				else
				{
					// Real NotReachable and carrier-data networks decide the state first. On a LAN
					// this branch is reached only with a simulate flag set, which then picks the
					// state.
					switch (Application.internetReachability)
					{
						case (NetworkReachability.NotReachable):
						{
							SetBundleState(bundleName, BundleState.FAILED_NO_CONNECTION);
							yield break;
						}
						case (NetworkReachability.ReachableViaCarrierDataNetwork):
						{
							SetBundleState(bundleName, BundleState.FAILED_MOBILE_CONNECTION);
							yield break;
						}
					}

					if (debugSimulateNoConnection)
					{
						SetBundleState(bundleName, BundleState.FAILED_NO_CONNECTION);
					}
					else if (debugSimulateMobileData)
					{
						SetBundleState(bundleName, BundleState.FAILED_MOBILE_CONNECTION);
					}
					yield break;
				}
			}
		}

		// Reached only when the bundle was found in StreamingAssets, found in the cache, or
		// downloaded.
		SetBundleState(bundleName, BundleState.SUCCESS);
	}

	/// <summary>
	/// Waits out any pending work on this name, then loads the bundle if none is stored, if the
	/// entry is INACTIVE, or if the caller turns off useCachedBundleStorage. A loaded bundle is
	/// stored with state SUCCESS.
	/// </summary>
	public IEnumerator LoadAssetBundle(string bundleName, bool useCachedBundleStorage = true, bool allowMobileNetworkDownload = false) // attempt to load bundle, move on
	{
		if (debugDontLoadAnyBundles)
		{
			yield break;
		}
		
		BundleState currentAssetBundleState = GetAssetBundleState(bundleName);
		// The state is re-read every frame, so a running CacheAssetBundle or LoadAssetBundle for
		// the same name finishes first.
		while (currentAssetBundleState == BundleState.PENDING)
		{
			yield return null;
			currentAssetBundleState = GetAssetBundleState(bundleName);
		}

		if (GetAssetBundle(bundleName) == null || currentAssetBundleState == BundleState.INACTIVE || useCachedBundleStorage == false)
		{
			SetBundleState(bundleName, BundleState.PENDING);

			// The Asset Bundle
			AssetBundle bundle = null;

			// Prepare path's on where to load the file from
			string wantedStreamingAssetsPath = Path.Combine(Application.streamingAssetsPath, bundleName);

			// FIRST - Try to find the file in streaming assets (will work for offline, apk game files are stored here, maybe an older build)
			UnityWebRequest streamingAssetsRequest = UnityWebRequestAssetBundle.GetAssetBundle(wantedStreamingAssetsPath);
			UnityWebRequestAsyncOperation sendStreamingAssetRequest = streamingAssetsRequest.SendWebRequest();
			while (!sendStreamingAssetRequest.isDone)
			{
				yield return null;
			}

			if (!streamingAssetsRequest.isHttpError && !streamingAssetsRequest.isNetworkError)
			{
				// This load takes the AssetBundle out of the request, unlike the existence check
				// in CacheAssetBundle.
				bundle = DownloadHandlerAssetBundle.GetContent(streamingAssetsRequest);
				if (debugLogDownloads)
				{
					Debug.Log("Bundle: " + bundleName + " was loaded from local files!");
				}
			}
			else
			{
				if (debugLogDownloads)
				{
					Debug.Log("Bundle: " + bundleName + " could not be loaded from local files!");
				}
			}

			streamingAssetsRequest.Dispose();

			// SECOND / THIRD - Try to find the file in cache, web if not
			if (bundle == null)
			{
				while (!Caching.ready || bundleVersionStatus == BundleVersionState.PENDING)
				{
					yield return null;
				}

				string wantedWebPath = baseURL + bundleName;
				Hash128 versionHash = Hash128.Compute(GetBundleVersion(bundleName).ToString());
				// Unlike CacheAssetBundle, a cached version skips the reachability check below, so
				// the bundle can still load from the cache while offline.
				bool isCached = Caching.IsVersionCached(wantedWebPath, versionHash);
				if (debugLogDownloads)
				{
					if (isCached)
					{
						Debug.Log("Bundle: " + bundleName + " is being loaded from cache!");
					}
					else
					{
						Debug.Log("Bundle: " + bundleName + " is being downloaded from webserver!");
					}
				}

				// First, check that we do have access to actual files in cache/web so we can try to load them instead
				if (isCached || (!debugSimulateNoConnection && ( (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork && !debugSimulateMobileData) || ((Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || debugSimulateMobileData) && allowMobileNetworkDownload))))
				{
					UnityWebRequest downloadRequest = UnityWebRequestAssetBundle.GetAssetBundle(wantedWebPath + (debugSimulateBundleWebFailure ? "_debug_broken" : string.Empty), versionHash);
					UnityWebRequestAsyncOperation sendDownloadRequest = downloadRequest.SendWebRequest();

					// Execute and loop while waiting for the request result.
					activeDownloads += 1;
					while (!sendDownloadRequest.isDone && sendDownloadRequest.progress < 1.0f)
					{
						SetBundleDownloadProgress(bundleName, sendDownloadRequest.progress);
						yield return null;
					}

					// Debug delay
					if (debugSimulateSlowConnection)
					{
						yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(2f, 10f));
					}
					activeDownloads -= 1;

					// Final checks
					bool didFinishLoadingSuccessfully = (!downloadRequest.isHttpError && !downloadRequest.isNetworkError && string.IsNullOrEmpty(downloadRequest.error));
					if (didFinishLoadingSuccessfully)
					{
						bundle = DownloadHandlerAssetBundle.GetContent(downloadRequest);
						// Older versions are cleared only after a real download, not when the
						// bundle was served from the cache.
						if (!isCached)
						{
							// The bundle is in cache now, clear any other cached versions from that bundle.
							Caching.ClearOtherCachedVersions(bundleName, versionHash);
						}
					}
					else
					{
						Debug.LogError("Download request failed for " + wantedWebPath + " with error: " + downloadRequest.error);
						GoogleAnalytics.Instance.LogError("Download request failed for " + wantedWebPath + " with error: " + downloadRequest.error, false);

						// On failure the bundle stays null and is not stored, so the error state
						// set here is final.
						SetBundleState(bundleName, GetBundleErrorState(downloadRequest.isHttpError, downloadRequest.isNetworkError, downloadRequest.isDone, downloadRequest.downloadProgress));
					}

					bytesDownloaded += downloadRequest.downloadedBytes;
					bytesUploaded += downloadRequest.uploadedBytes;
					downloadRequest.Dispose();
				}
				else
				{
					switch (Application.internetReachability)
					{
						case (NetworkReachability.NotReachable):
						{
							SetBundleState(bundleName, BundleState.FAILED_NO_CONNECTION);
							yield break;
						}
						case (NetworkReachability.ReachableViaCarrierDataNetwork):
						{
							SetBundleState(bundleName, BundleState.FAILED_MOBILE_CONNECTION);
							yield break;
						}
					}

					if (debugSimulateNoConnection)
					{
						SetBundleState(bundleName, BundleState.FAILED_NO_CONNECTION);
					}
					else if (debugSimulateMobileData)
					{
						SetBundleState(bundleName, BundleState.FAILED_MOBILE_CONNECTION);
					}
				}
			}

			// Write 
			if (bundle != null)
			{
				// This write sets the state to SUCCESS, ending the PENDING set at the start.
				AddToAssetBundleStorage(bundleName, bundle);
			}
		}
	}

	/// <summary>
	/// The checks run in order. For example, a network error with isDone true and progress 0.5
	/// fails the second check (progress below 1) and the third and fourth (both need no network
	/// error), so it returns FAILED_NO_CONNECTION.
	/// </summary>
	BundleState GetBundleErrorState(bool isHttpError, bool isNetworkError, bool isDone, float downloadProgress)
	{
		// We ran into a HTTP error - file not found
		if (isHttpError)
		{
			return BundleState.FAILED_INVALID_REQUEST;
		}

		// Download progress already at 100% yet it was not downloaded - file corrupted
		if (isNetworkError && isDone && downloadProgress >= 1.0f)
		{
			return BundleState.FAILED_INVALID_REQUEST;
		}

		// Download is done, but not network error - file could not be stored in cache - cache disk is full
		if (!isNetworkError && isDone)
		{
			return BundleState.FAILED_STORAGE_ERROR;
		}

		// Download cancelled while not done yet
		if (!isDone && !isNetworkError)
		{
			return BundleState.FAILED_STORAGE_ERROR;
		}

		// If none of those applies, but there is a network error: no wifi/mobiledata
		if (isNetworkError)
		{
			return BundleState.FAILED_NO_CONNECTION;
		}

		// Just in case, we will return the default state - something is wrong
		return BundleState.FAILED_UNKNOWN_ERROR;
	}
	
	/// <summary>
	/// Passes cleanupReferences to AssetBundle.Unload, then marks the entry INACTIVE so
	/// LoadAssetBundle will load it again. The entry itself is kept, and unknown names are ignored.
	/// </summary>
	public void CleanupAssetBundle(string bundleName, bool cleanupReferences)
	{
		if (assetBundleData.ContainsKey(bundleName))
		{
			AssetBundle bundle = GetAssetBundle(bundleName);
			if (bundle != null)
			{
				bundle.Unload(cleanupReferences);
			}
			SetBundleState(bundleName, BundleState.INACTIVE);
		}
	}

	/// <summary>
	/// For a missing entry the getters return null, FAILED_UNKNOWN_ERROR or -1 respectively, and
	/// they never create an entry.
	/// </summary>
	public AssetBundle GetAssetBundle(string bundleName)
	{
		if (assetBundleData.ContainsKey(bundleName))
		{
			return assetBundleData[bundleName].bundle;
		}
		else
		{
			return null;
		}
	}

	public BundleState GetAssetBundleState(string bundleName)
	{
		if (assetBundleData.ContainsKey(bundleName))
		{
			return assetBundleData[bundleName].state;
		}
		else
		{
			return BundleState.FAILED_UNKNOWN_ERROR;
		}
	}

	public float GetAssetBundleDownloadProgress(string bundleName)
	{
		if (assetBundleData.ContainsKey(bundleName))
		{
			return assetBundleData[bundleName].downloadProgress;
		}
		else
		{
			return -1.0f;
		}
	}

	/// <summary>
	/// Updates an existing entry or adds a new one; an existing entry keeps its downloadProgress.
	/// </summary>
	public void AddToAssetBundleStorage(string bundleName, AssetBundle bundle)
	{
		if (assetBundleData.ContainsKey(bundleName))
		{
			assetBundleData[bundleName].bundle = bundle;
			assetBundleData[bundleName].state = BundleState.SUCCESS;
		}
		else
		{
			assetBundleData.Add(bundleName, new BundleData(bundle, BundleState.SUCCESS, 0.0f));
		}
	}

	/// <summary>
	/// A missing entry is created with no bundle and progress 0.
	/// </summary>
	public void SetBundleState(string bundleName, BundleState state)
	{
		if (assetBundleData.ContainsKey(bundleName))
		{
			assetBundleData[bundleName].state = state;
		}
		else
		{
			assetBundleData.Add(bundleName, new BundleData(null, state, 0.0f));
		}
	}

	/// <summary>
	/// A missing entry is created as PENDING with the given progress.
	/// </summary>
	public void SetBundleDownloadProgress(string bundleName, float progress)
	{
		if (assetBundleData.ContainsKey(bundleName))
		{
			assetBundleData[bundleName].downloadProgress = progress;
		}
		else
		{
			assetBundleData.Add(bundleName, new BundleData(null, BundleState.PENDING, progress));
		}
	}
}
