/*
 * Wraps a loaded AssetBundle with a last-used time in real seconds since startup, stamped at
 * construction and changed through LastUsedTime. Unload releases the bundle and clears the
 * reference, so later calls do nothing.
 */
using UnityEngine;

/// <summary>
/// asset bundle 节点
/// </summary>
class BundleNode
{
    private AssetBundle mAsset;

    private float mLastUsedTime;

    public BundleNode(AssetBundle bundle)
    {
        mAsset = bundle;
        mLastUsedTime = Time.realtimeSinceStartup;
    }

    public AssetBundle Asset
    {
        get { return mAsset; }
    }

    public float LastUsedTime
    {
        get { return mLastUsedTime; }
        set { mLastUsedTime = value; }
    }

    public void Unload(bool unloadAllLoadedObjects)
    {
        if (mAsset != null)
        {
            mAsset.Unload(unloadAllLoadedObjects);
            mAsset = null;
        }
    }
}
