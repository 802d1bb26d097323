using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LantaVio;
using LantaVio.Core;
using LantaVio.Manager;
using LantaVio.Table;

/// <summary>
/// Loads prefabs from cached asset bundles keyed by path; each path is downloaded at most once.
/// </summary>
public class DownloadMng : SingletonObject<DownloadMng>
{
    public Dictionary<string, WWW> mResourceWWWs = new Dictionary<string, WWW>();

    /// <summary>
    /// 得到预制
    /// </summary>
    /// <param name="path">路径</param>
    /// <param name="ver">版本</param>
    /// <param name="completeDel">完成回调</param>
    public void startload(string path, int ver, ResourceDelegate completeDel)
    {
        StartCoroutine(LoadEquips(path, ver, completeDel));
    }

    /// <summary>
    /// 资源加载
    /// </summary>
    /// <param name="path">资源路径</param>
    /// <param name="ver">版本</param>
    /// <param name="completeDel">完成回调</param>
    /// <returns></returns>
    public IEnumerator LoadEquips(string path, int ver, ResourceDelegate completeDel)
    {
        string assetName = AvatarUtils.GetAssetNameFromPath(path);

        // The WWW is stored before the yield, so a second request for the same path during the
        // download takes the else branch and waits for it; a failed download is made again.
        if (!mResourceWWWs.ContainsKey(path) || !string.IsNullOrEmpty(mResourceWWWs[path].error))
        {
            // The version is the cache key; raising it forces a fresh download.
            WWW bundle = WWW.LoadFromCacheOrDownload(BundleManager.HttpPath + path, ver);
            mResourceWWWs[path] = bundle;
            yield return bundle;

            if (!string.IsNullOrEmpty(bundle.error))
            {
                if (null != completeDel)
                {
                    // On error the callback gets null with the download's error.
                    completeDel(null, bundle.error);
                }
                yield break;
            }

            UnityEngine.Object obj_ = bundle.assetBundle.LoadAsset(assetName);
            if (null != completeDel)
            {
                completeDel(obj_, string.Empty);
            }
        }
        else
        {
            while (!mResourceWWWs[path].isDone)
                yield return null;
            // A cached path whose asset name is not found gives null, and obj.name then throws.
            UnityEngine.Object obj = mResourceWWWs[path].assetBundle.LoadAsset(assetName);
            Debug.Log("obj::+" + obj.name);
            if (null != completeDel)
            {
                completeDel(obj, string.Empty);
                Debug.Log("completeDel::"+obj.name);
            }
            else
                Debug.Log("completeDel::");
        }

    }

    public delegate void ResourceDelegate(UnityEngine.Object Obj, string error);
}
