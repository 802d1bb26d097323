/*
 * Resets the session on logout. Every UI panel is unloaded and a girl body is built and shown. The
 * role data, equip list and part slots are cleared, and OnLoadedEnd is sent with the JSON payload
 * shown.
 */
using UnityEngine;
using LantaVio;
using LantaVio.Core;
using LantaVio.Message;
using LantaVio.Table;


public class LogoutScene : SceneBase
{
    // Use this for initialization
    void Start()
    {
        Singleton<UIControl>.Instance.UnLoadAllPanel(true);
        LoadBody();
        //要重置用户数据
        SingletonObject<RoleDataMng>.Instance.Firstlist = null;
        SingletonObject<RoleDataMng>.Instance.gRolePacksDic.Clear();

        AvatarUtils.equips.Clear();
        // One slot per part mesh name; a new array replaces the old one, so holders of the old
        // reference keep stale values.
        AvatarUtils.parts = new int[AvatarUtils.parts.Length];

        SingletonObject<MessageMng>.Instance.SendMessage("OnLoadedEnd", "{\"sceneId:\": 10}");
    }
    /// <summary>
    /// Builds the girl model from the girl bundle in persistentDataPath as
    /// LoginScene.LoadRoleObject does, but leaves it active at a yaw of 3.75. Only a local variable
    /// holds it.
    /// </summary>
    void LoadBody()
    {
        Res bodyRes = Singleton<TablePool>.Instance.GetDataByKey<Res>(1000010000);
        string bodyAssetBundle = "girl";

        string path = Application.persistentDataPath + "/" + bodyAssetBundle;
        AssetBundle assetbundle = AssetBundle.LoadFromFile(path);
        GameObject panelPrefab = assetbundle.LoadAsset(bodyAssetBundle) as GameObject;
        GameObject m_Body = GameObject.Instantiate(panelPrefab) as GameObject;
        var meshes = m_Body.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var mesh in meshes)
        {
            mesh.sharedMaterial.shader = Shader.Find("PQ/PQ_Skin"); ;
        }
        RoleController roleControllergirl = m_Body.AddComponent<RoleController>();
        m_Body.transform.position = Vector3.zero;
        m_Body.transform.localEulerAngles = Vector3.up * 3.75f;
        m_Body.SetActive(false);
        // Switching the model off and on at once runs OnDisable, then OnEnable, on its components,
        // including the new RoleController.
        m_Body.SetActive(true);
        assetbundle.Unload(false);
    }
}
