/*
 * Owns the NGUI UI root and a cache of the open panels, keyed by name. The first Init builds a
 * root scaled for a 750x1334 portrait layout, finds its camera and keeps both across scene loads.
 * Later Init calls clear out the panels instead. LoadPanel instantiates a prefab from Resources or
 * from an asset bundle, parents it under the camera, adds the panel class named after it and
 * registers it. Lookup, unload and hide all go through that dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LantaVio.Core;

public class UIControl : Singleton<UIControl>
{
#region Define

    protected const string uiCameraPath = "/UI Root/Camera";
#endregion

#region FiledMember
    /// <summary>
    /// Set by the first Init, so any later call unloads the panels instead of building a second
    /// root.
    /// </summary>
    protected bool _bInited = false;
    public Camera mCameraUI;
    // panel resources caches
    private Dictionary<string, PanelBase> panelDic;

    public UIRoot mUIRoot;

#endregion

#region Method
    public UIControl()
    {
    }

    public void Init()
    {
        if (!_bInited)
        {
            panelDic = new Dictionary<string, PanelBase>();

            // The root is renamed before the camera lookup below, because GameObject.Find depends
            // on the "UI Root" name.
            UIPanel panel = NGUITools.CreateUI(false, LayerMask.NameToLayer("NGUI"));
            panel.name = "UI Root";
            this.mUIRoot = panel.gameObject.GetComponent<UIRoot>();
            // Portrait reference size of 750x1334, fitted on both axes so the whole layout stays
            // visible on any mobile aspect ratio.
            mUIRoot.scalingStyle = UIRoot.Scaling.ConstrainedOnMobiles;
            mUIRoot.manualHeight = 1334;
            mUIRoot.manualWidth = 750;
            mUIRoot.minimumHeight = 1334;
            mUIRoot.fitHeight = true;
            mUIRoot.fitWidth = true;



            GameObject uiCamObj = GameObject.Find(uiCameraPath);
            mCameraUI = uiCamObj.GetComponent<Camera>();
            // Clearing depth only lets the UI draw over what the scene cameras rendered.
            mCameraUI.clearFlags = CameraClearFlags.Depth;
            // The root, with its camera, survives scene loads, which is why later Init calls reuse
            // it.
            GameObject.DontDestroyOnLoad(mUIRoot.gameObject);
            _bInited = true;
        }
        else
        {
            //每次重进游戏清除掉场景内的UI
            UnLoadAllPanel(true);
        }
    }

    public override void Release()
    {
        // Drops only the references; the panel GameObjects are not destroyed here.
        panelDic.Clear();
        panelDic = null;
    }

    public void LoadPanel(string prefabPath, string panelName, Transform parentObj = null, float zValue = 0.0f, bool localCreate = false)
    {
        Debug.Log("panelName is : " + panelName);
        try
        {
            GameObject panelObj = null;
            if (localCreate)
            {
                panelObj = Resources.Load(prefabPath) as GameObject;
            }
            else
            {
                // The bundle file is the lowercased panel name, so "SelectPanel" loads
                // persistentDataPath/selectpanel. prefabPath is used only on the Resources path.
                string uri = Application.persistentDataPath + "/" + panelName.ToLower();
                AssetBundle bundle = AssetBundle.LoadFromFile(uri);
                panelObj = bundle.LoadAsset(panelName) as GameObject;
                // Unload(false) releases the bundle but keeps the prefab already loaded from it.
                bundle.Unload(false);
            }
            GameObject obj = (GameObject)GameObject.Instantiate(panelObj);
            if (parentObj == null)
            {
                parentObj = mCameraUI.transform;
            }
            obj.transform.parent = parentObj;
            // A zero value keeps the prefab's own local position.
            if (zValue != 0.0f)
            {
                obj.transform.localPosition = new Vector3(0.0f, 0.0f, zValue);
            }
            obj.transform.localScale = Vector3.one;
            obj.name = panelName;
            // panelName must also name a PanelBase subclass that Type.GetType can find with no
            // namespace, because that component is added and then initialised.
            Type type = Type.GetType(panelName);
            PanelBase panelBase = obj.AddComponent(type) as PanelBase;
            // Dictionary.Add throws ArgumentException for a name that is already loaded. That is
            // not a UnityException, so it passes through the catch below.
            panelDic.Add(panelName, panelBase);
            panelBase.Init();
        }
        catch (UnityException ex)
        {
            LogManager.Log(ex.ToString(), LogType.Fatal);
        }
        
    }

    public void UnLoadPanel(string panelName, bool isClearAssets = true)
    {
        if (panelDic.ContainsKey(panelName))
        {
            GameObject.Destroy(panelDic[panelName].gameObject);
            panelDic.Remove(panelName);
            if (isClearAssets)
            {
                Resources.UnloadUnusedAssets();
            }
        }
    }

    public void UnLoadAllPanel(bool isClearAssets = true)
    {
        // Destroy is deferred to the end of the frame and the dictionary doesn't change inside the
        // loop, so the enumeration stays valid until Clear runs.
        foreach (KeyValuePair<string, PanelBase> panel in panelDic)
        {
            GameObject.Destroy(panel.Value.gameObject);
        }
        panelDic.Clear();
        if (isClearAssets)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    public PanelBase GetPanel(string panelName)
    {
        if (panelDic.ContainsKey(panelName))
        {
            return panelDic[panelName];
        }
        return null;
    }


    public T GetPanel<T>(string panelName) where T : PanelBase
    {
        try
        {
            PanelBase panel = GetPanel(panelName);
            if (null != panel)
            {
                // The `as` cast returns null when the panel isn't a T; it doesn't throw.
                return panel as T;
            }
        }
        catch (Exception ex)
        {
            LogManager.Log(ex.ToString(), LogType.Fatal);
        }

        return null;
    }

    public void HideAllPanel(bool disable)
    {
        foreach (KeyValuePair<string, PanelBase> panel in panelDic)
        {
            // Unity's overloaded null check also skips panels whose objects were destroyed
            // elsewhere.
            if (panel.Value == null)
            {
                continue;
            }
            PanelBase panelObj = panel.Value;
            panelObj.Hide(disable);
        }
    }
#endregion
}
