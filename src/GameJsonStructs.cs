/*
 * Serializable shapes for a JSON list of asset bundle files, each with a name, a modification time
 * and a size.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetBundleVersionInfo
    {
    public AssetBundleVersionInfoFile[] response;
    }

[Serializable]
public class AssetBundleVersionInfoFile
    {
    public string name;
    public long lastmod;
    public int filesize;
    }
