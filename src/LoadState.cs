/// <summary>
/// Steps of updating and loading asset bundles and then launching a level, each failure state
/// sitting beside its matching success state; none is 0.
/// </summary>
public enum LoadState
{
	none = 0,
	UPDATING_BUNDLES,// Load new bundle process
	VERSION_UPDATE_COMPLETED,// Bundle process successfull
	VERSION_UPDATE_FAILED,// Bundle process unsuccessfull
	LOADING_BUNDLE,// Asset Bundle loading
	BUNDLE_LOADING_FAILED,// Asset Bundle loading failed
	BUNDLE_LOADING_COMPLETE,// Asset Bundle successfully loaded
	UNLOADING_LEVEL,//A different level is about be loaded, so the asset bundle is unloading itself
	LAUNCHING_LEVEL,//The prefab is now instansiating and placing into the scene
};
