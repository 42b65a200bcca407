/*
 * Holds a loaded asset bundle together with its state and its download progress, which defaults to
 * 0.
 */
using UnityEngine;

public class BundleData
    {
    public AssetBundle bundle;
    public BundleState state;
    public float downloadProgress;

    public BundleData(AssetBundle inBundle, BundleState inState, float inProgress = 0)
        {
        bundle = inBundle;
        state = inState;
        downloadProgress = inProgress;
        }
    }
