/*
 * Test scene that builds an avatar from table rows: Start loads the body and its material, and GUI
 * buttons swap in hair or cloth parts or call into the Android activity. It reads rows from
 * TablePool, so the tables must already be built; a missing row makes GetDataByKey return null.
 */
using UnityEngine;
using System.Collections;
using LantaVio;
using LantaVio.Table;
using LantaVio.Core;
using System.Collections.Generic;

public class MainTest : MonoBehaviour
{
    /// <summary>
    /// Set only when LoadBody finishes; LoadPart passes it to AvatarUtils.SetAvatar, so a part
    /// clicked before then gets a null body.
    /// </summary>
    private GameObject mBody;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(LoadBody());
    }
	
    // Update is called once per frame
    void Update()
    {
        
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(50.0f, 250.0f, 100.0f, 50.0f), "Hair"))
        {
            Res r = Singleton<TablePool>.Instance.GetDataByKey<Res>(11001);
            // Hair passes null for parts, while Cloth below passes its row's 11-slot parts array.
            StartCoroutine(LoadPart(r.path, r.partType, r.meshName, null));
        }

        if (GUI.Button(new Rect(50.0f, 300.0f, 100.0f, 50.0f), "Cloth"))
        {
            Res r = Singleton<TablePool>.Instance.GetDataByKey<Res>(12001);
            StartCoroutine(LoadPart(r.path, r.partType, r.meshName, r.parts));
        }

		if (GUI.Button(new Rect(50.0f, 50.0f, 100.0f, 50.0f), "Android Activity"))
        {
            Debug.Log("========android os");
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                Debug.Log("AndroidJavaClass" + jc);

                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // Calls the current activity's Java method onMessageRecieved with
                    // "StartActivity" and an empty string; AndroidJavaClass works only in an
                    // Android player.
                    jo.Call("onMessageRecieved", "StartActivity", string.Empty);
                }
            }
        }
    }

    private IEnumerator LoadBody()
    {
        Res bodyRes = Singleton<TablePool>.Instance.GetDataByKey<Res>(10000);
        WWW bundle = new WWW(BundleManager.RawPath + bodyRes.path + ".assetbundle");
        yield return bundle;

        // materials[0] of the body row is itself a Res key, and that row's path names the material
        // bundle.
        Res bodyMat = Singleton<TablePool>.Instance.GetDataByKey<Res>(bodyRes.materials[0]);
        WWW matBundle = new WWW(BundleManager.RawPath + bodyMat.path + ".assetbundle");
        yield return matBundle;

        mBody = Instantiate(bundle.assetBundle.mainAsset) as GameObject;

        Material mat = Instantiate(matBundle.assetBundle.mainAsset) as Material;
        // The material is copied from the bundle asset, given the PQ/PQ_Skin shader, and then
        // shared by every skinned mesh under the body.
        mat.shader = Shader.Find("PQ/PQ_Skin");
        mat.SetFloat("_Brightness", 0f);

        SkinnedMeshRenderer[] meshes = mBody.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var mesh in meshes)
        {
            mesh.sharedMaterial = mat;
        }

        mBody.AddComponent<RoleController>();

        // Unload(false) drops the bundles but keeps the instantiated body and material.
        bundle.assetBundle.Unload(false); 
        matBundle.assetBundle.Unload(false);

    }

    private IEnumerator LoadPart(string path, int partPos, string[] meshName, int[] parts)
    {
        Debug.Log(path);
        WWW bundle = new WWW(BundleManager.RawPath + path + ".assetbundle");
        yield return bundle;

        AvatarUtils.SetAvatar(mBody, bundle.assetBundle.mainAsset as GameObject, 0, partPos, meshName, parts);

        bundle.assetBundle.Unload(false);
    }
}
