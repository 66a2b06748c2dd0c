/*
 * Holds one asset-load request and delivers its result through a callback. The constructor stamps
 * the creation frame and a process-wide id that starts at 1. onBegin restamps the load-start
 * frame, and a loader marks the outcome with onComplete or onError. response then turns both
 * stamps into elapsed frame counts and calls the loaded or error callback, unless Cancel was
 * called first.
 */
using System;
using UnityEngine;

/// <summary>
/// 资源载入任务
/// </summary>
public class AssetLoadTask
{
    public string mBundlePath;

    public string mAssetName;

    /// <summary>
    /// Shared across all tasks and pre-incremented, so the first task gets id 1 and TID_NA (0)
    /// never names a constructed task.
    /// </summary>
    private static int msTaskId = 0;

    private enum State
    {
        Ready,
        Complete,
        /// <summary>
        /// 载入失败
        /// </summary>
        Error

    };

    private State mState;

    private AssetLoadedCallBack mLoadedCb;

    private AssetLoadErrCallBack mLoadErrCb;

    public Type mAssetType;

    public AssetBundleRequest mAssetLoadRequest;

    public UnityEngine.Object mAsset;

    /// <summary>
    /// Holds the creation frame until response runs, then the number of frames from creation to
    /// response. mLoadSpendTime works the same way, counting from onBegin.
    /// </summary>
    public int mAllSpendTime;

    public int mLoadSpendTime;

    public const int TID_NA = 0;

    private int mId;

    public AssetLoadTask(string bundlePath, string assetName, Type assetType,
        AssetLoadedCallBack loadedCb, AssetLoadErrCallBack loadErrCb =null)
    {
        mBundlePath = bundlePath;
        mAssetName = assetName;
        mLoadedCb = loadedCb;
        mLoadErrCb = loadErrCb;
        mAssetType = assetType;
        mAsset = null;
        mAssetLoadRequest = null;
        mAllSpendTime = Time.frameCount;
        mLoadSpendTime = mAllSpendTime;
        mId = ++msTaskId;
        mState = State.Ready;
        isCancled = false;
    }

    public void onBegin()
    {
        mLoadSpendTime = Time.frameCount;
    }

    public void onComplete()
    {
        mState = State.Complete;
    }

    public void onError()
    {
        mState = State.Error;
    }

    /// <summary>
    /// 取消载入
    /// </summary>
    public void Cancel()
    {
        isCancled = true;
    }

    /// <summary>
    /// True once onComplete or onError has run. Cancel does not change it.
    /// </summary>
    public bool isEnd
    {
        get
        {
            return mState != State.Ready;
        }
    }

    /// <summary>
    /// 是否已取消
    /// </summary>
    public bool isCancled
    {
        get; private set;
    }

    public int Id
    {
        get
        {
            return mId;
        }
    }

    /// <summary>
    /// Example: a task created at frame 100, begun at 105 and responding at 110 ends with
    /// mAllSpendTime 10 and mLoadSpendTime 5. The timings are updated even for a cancelled task. A
    /// task still in Ready throws, unless it was cancelled.
    /// </summary>
    public void response()
    {
        mAllSpendTime = Time.frameCount - mAllSpendTime;
        mLoadSpendTime = Time.frameCount - mLoadSpendTime;

        if (isCancled) return;

        switch (mState)
        {
            case State.Complete:
                mLoadedCb(mAsset);
                break;
            case State.Error:
                // The error callback is optional, so without one a failed load finishes silently.
                if (mLoadErrCb != null)
                {
                    mLoadErrCb(mId, mBundlePath, mAssetName);
                }
                break;
            default:
                throw new ApplicationException("load asset state error");
        }
    }
}
