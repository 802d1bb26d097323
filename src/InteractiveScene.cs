/*
 * Builds a dressed avatar for the interactive scene from a JSON description. CreatePlayer restarts
 * the LoadBody coroutine when no RoleController instance is alive. LoadBody downloads the body and
 * material bundles through WWW and instantiates them. It then downloads and attaches the hair,
 * ornament, shoe, clothes and action parts named in the JSON, and stores the level from the "lv"
 * key. mBody and bInited are shared with Update, which calls AddSpin once the body exists while
 * the flag is still clear.
 */
using System;
using UnityEngine;
using System.Collections;
using LantaVio;
using LantaVio.Core;
using LantaVio.Table;
using LantaVio.Message;
using Newtonsoft.Json.Linq;

public class InteractiveScene : SceneBase
{
    /// <summary>
    /// LoadBody sets this as soon as the body is instantiated, before any optional part is fetched.
    /// </summary>
    GameObject mBody = null;
    /// <summary>
    /// Nothing resets this, and only Update and LoadBody's last line set it, so AddSpin runs at
    /// most once per component.
    /// </summary>
    bool bInited;

    void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Singleton<UIControl>.Instance.Init();

        // Sends OnLoadedEnd through MessageMng after the UI is initialised, with the JSON text
        // shown as its payload.
        SingletonObject<MessageMng>.Instance.SendMessage("OnLoadedEnd", "{\"sceneId:\": 5}");
    }

    // Update is called once per frame
    void Update()
    {
        // This can fire while part downloads are still pending. With no part keys in the JSON,
        // LoadBody sets mBody and bInited in the same step, so AddSpin is not called.
        if (!bInited && null != mBody)
        {
            bInited = true;
            AddSpin();
        }
    }

    IEnumerator LoadBody(JObject obj)
    {
        // Row 10000 of the Res table names the body bundle, and its first materials entry is the
        // key of the material's own Res row.
        Res bodyRes = Singleton<TablePool>.Instance.GetDataByKey<Res>(10000);

        WWW bundle = new WWW(BundleManager.RawPath + bodyRes.path + ".assetbundle");
        yield return bundle;

        Res bodyMat = Singleton<TablePool>.Instance.GetDataByKey<Res>(bodyRes.materials[0]);
        WWW matBundle = new WWW(BundleManager.RawPath + bodyMat.path + ".assetbundle");
        yield return matBundle;

        mBody = Instantiate(bundle.assetBundle.mainAsset) as GameObject;
        Material mat = Instantiate(matBundle.assetBundle.mainAsset) as Material;
        // One material instance is shared by every skinned renderer of the body, with its shader
        // swapped and _Brightness set to 0 first.
        mat.shader = Shader.Find("PQ/PQ_Skin");
        mat.SetFloat("_Brightness", 0f);
        var meshes = mBody.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var mesh in meshes)
        {
            mesh.sharedMaterial = mat;
        }
        mBody.AddComponent<RoleController>();
        mBody.transform.position = Vector3.zero;
        mBody.transform.localEulerAngles = Vector3.up * 3.71f;

        // Unload(false) frees the bundle data but keeps the instantiated body and material alive.
        bundle.assetBundle.Unload(false);
        matBundle.assetBundle.Unload(false);

        int resId = 0;
        // A part is applied only when its key parses as an integer above 0. A missing key, 0, a
        // negative or a non-numeric value skips it. resId is reused by every part check.
        if (obj["hair"] != null && Int32.TryParse(obj["hair"].ToString(), out resId) && resId > 0)
        {
            Res res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);

            WWW www = new WWW(BundleManager.RawPath + res.path + ".assetbundle");
            yield return www;
            // A failed part download ends the coroutine, so later parts and the final bInited
            // assignment are skipped.
            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }

            AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as GameObject, resId, res.partType, res.meshName, res.parts);

            www.assetBundle.Unload(false);
        }

        if (obj["lv"] != null)
        {
            // Unlike the part keys, lv goes through int.Parse, which throws on a non-integer
            // value.
            SingletonObject<RoleDataMng>.Instance.RoleLevel = int.Parse(obj["lv"].ToString());
        }

        if (obj["ornament"] != null && Int32.TryParse(obj["ornament"].ToString(), out resId) && resId > 0)
        {
            Res res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);

            WWW www = new WWW(BundleManager.RawPath + res.path + ".assetbundle");
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }

            AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as GameObject, resId, res.partType, res.meshName, res.parts);

            www.assetBundle.Unload(false);
        }

        if (obj["shoe"] != null && Int32.TryParse(obj["shoe"].ToString(), out resId) && resId > 0)
        {
            Res res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);

            WWW www = new WWW(BundleManager.RawPath + res.path + ".assetbundle");
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }

            AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as GameObject, resId, res.partType, res.meshName, res.parts);

            www.assetBundle.Unload(false);
        }
        if (obj["clothes"] != null && Int32.TryParse(obj["clothes"].ToString(), out resId) && resId > 0)
        {
            Res res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);

            WWW www = new WWW(BundleManager.RawPath + res.path + ".assetbundle");
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }

            AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as GameObject, resId, res.partType, res.meshName, res.parts);

            www.assetBundle.Unload(false);
        }

        if (obj["action"] != null && Int32.TryParse(obj["action"].ToString(), out resId) && resId > 0)
        {
            Res res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);

            WWW www = new WWW(BundleManager.RawPath + res.path + ".assetbundle");
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }

            AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as GameObject, resId, res.partType, res.meshName, res.parts);

            www.assetBundle.Unload(false);
        }
        bInited = true;
    }

    void AddSpin()
    {
    }

    /// <summary>
    /// The body is loaded only when no RoleController instance is alive, so repeated calls do not
    /// stack a second avatar; a call while the body is still downloading replaces that load.
    /// </summary>
    public void CreatePlayer(JObject obj)
    {
        if (null == RoleController.Instance || null == RoleController.Instance.gameObject)
        {
            // This ends every coroutine on this component, not only an earlier LoadBody.
            StopAllCoroutines();
            StartCoroutine(LoadBody(obj));
        }
    }
}
