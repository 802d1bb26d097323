/// <summary>
/// Shows another player's role in the friend scene. Start opens FriendPanel and hides the scene's
/// silhouette mesh. CreateFriendRole fills and shows the panel, then starts LoadFriendRole. That
/// coroutine picks a silhouette material and, for 3D roles, builds the body from a local asset
/// bundle, queues its parts on a RoleController and loads a head icon. AddSpin then points the
/// panel's spin at the role and sets the icon. PlayTweenMain moves the main camera between two
/// distances.
/// </summary>
public class FriendScene : SceneBase
{
    /// <summary>
    /// Role instance built by LoadFriendRole; AddSpin makes it the spin target.
    /// </summary>
    private UnityEngine.GameObject mFriend = null;
    
    /// <summary>
    /// Renderer of the scene object named jianying. It is hidden in Start, given a material and
    /// shown by LoadFriendRole, and hidden again by HideJianying.
    /// </summary>
    private UnityEngine.MeshRenderer jianyingmesh;
    /// <summary>
    /// Set to 1 when resId is 1000010000 and to 0 for any other id.
    /// </summary>
    private int rolesex=0;

	private void Awake()
	{
	    SceneBase._instance=this;
	
	}
    private void Start()
    {
		LantaVio.Core.Singleton<UIControl>.Instance.Init();
        LantaVio.Core.Singleton<UIControl>.Instance.LoadPanel("FriendPanel", "FriendPanel", null);
		LantaVio.Core.Singleton<UIControl>.Instance.HideAllPanel(true);
		// The scene must contain an object named jianying that has a MeshRenderer.
		jianyingmesh=UnityEngine.GameObject.Find("jianying").GetComponent<UnityEngine.MeshRenderer>();
		jianyingmesh.enabled=false;
        LantaVio.Core.SingletonObject<LantaVio.Message.MessageMng>.Instance.SendMessage("OnLoadedEnd", "{\"sceneId:\": 7}");
    }

    
    public void CreateFriendRole(int resId, int[] parts, string iconPath, bool is3D, string sex)
    {
        FriendPanel panel = LantaVio.Core.Singleton<UIControl>.Instance.GetPanel<FriendPanel>("FriendPanel");
        if (null != panel)
        {
            panel.InitParts(parts);
            // It is shown before the load starts, whose AddSpin finds the spin and icon only on an
            // active panel.
            panel.Show(true);
        }
        StartCoroutine(LoadFriendRole(resId,parts,iconPath,is3D,sex));
    }
    
    public System.Collections.IEnumerator LoadFriendRole(int resId, int[] parts, string iconPath, bool is3D, string sex)
    {
        
        
        UnityEngine.Debug.Log("resId is :"+resId.ToString());
        string bodyAssetBundle;
        // Only resId 1000010000 picks the jianying0 material and the girl bundle; any other id
        // picks jianying1 and boy.
        if (resId == 1000010000)
        {
            UnityEngine.Debug.Log("jianying0 !!!!!!!!");
            jianyingmesh.material=UnityEngine.Resources.Load<UnityEngine.Material>("jianying0");
            jianyingmesh.enabled=true;
            rolesex=1;
            bodyAssetBundle = "girl";
        }
        else
        {
            UnityEngine.Debug.Log("jianying1 !!!!!!!!");
            jianyingmesh.material=UnityEngine.Resources.Load<UnityEngine.Material>("jianying1");
            jianyingmesh.enabled=true;
            rolesex=0;
            bodyAssetBundle = "boy";
        }

        // With is3D false the coroutine ends with only the silhouette shown: no model, spin target
        // or icon is set.
        if (!is3D)
        {
            yield break;
        }
        
        LantaVio.Table.Res res = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resId);
        string path = UnityEngine.Application.persistentDataPath + "/" + bodyAssetBundle;
        // Loads synchronously from persistentDataPath; the bundle file and the asset inside it
        // share the chosen name.
        UnityEngine.AssetBundle assetbundle = UnityEngine.AssetBundle.LoadFromFile(path);
        UnityEngine.GameObject panelPrefab = assetbundle.LoadAsset(bodyAssetBundle) as UnityEngine.GameObject;

        mFriend = UnityEngine.Object.Instantiate(panelPrefab);
        mFriend.name = "FriendRole";
        UnityEngine.SkinnedMeshRenderer[] meshes = mFriend.GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>();
        foreach (UnityEngine.SkinnedMeshRenderer mesh in meshes)
        {
           
            // Sets the shader on the shared material itself, not on a per-renderer copy.
            mesh.sharedMaterial.shader = UnityEngine.Shader.Find("PQ/PQ_Skin");
        }
        RoleController characterRoleController = mFriend.AddComponent<RoleController>();
        mFriend.SetActive(false);
        mFriend.transform.position = UnityEngine.Vector3.zero;
        mFriend.transform.localEulerAngles = UnityEngine.Vector3.up * 3.71f;
		assetbundle.Unload(false);
        System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>(parts);
        // The full parts list, including ids of 0 or less, goes to AddDownBundleList, but only
        // positive ids are loaded below.
        characterRoleController.AddDownBundleList(list);
        for (int i = 0; i < parts.Length; ++i)
        {
            if (parts[i] > 0)
            {
                LantaVio.Table.Res tbl = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(parts[i]);

                characterRoleController.LoadPartC(tbl.path, parts[i], tbl.partType, tbl.meshName, tbl.parts, tbl.version);
            }
        }
        UnityEngine.Texture headTex = null;
        if (!string.IsNullOrEmpty(iconPath))
        {
            string filePath = string.Empty;
            filePath = "file:///" + UnityEngine.Application.persistentDataPath + "/" + iconPath;
            UnityEngine.Debug.Log(" Application.persistentDataPath::" + UnityEngine.Application.persistentDataPath.ToString());
            UnityEngine.Debug.Log(" filePath::"+filePath.ToString());
            
            // The request uses iconPath as given. On a load error, or when iconPath is empty, the
            // default texture depends on sex: "0" picks the male one and any other string the
            // female one.
            UnityEngine.WWW www = new UnityEngine.WWW(iconPath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                headTex = www.texture;
            }
            else
            {
                if (sex == "0")
                {
                    headTex = UnityEngine.Resources.Load<UnityEngine.Texture>("default_male@2x");
                }
                else
                {
                    headTex = UnityEngine.Resources.Load<UnityEngine.Texture>("default_female@2x");
                }

                LogManager.Log(www.error, LogType.Normal);
            }
        }
        else
        {
            if (sex == "0")
            {
                headTex = UnityEngine.Resources.Load<UnityEngine.Texture>("default_male@2x");
            }
            else
            {
                headTex = UnityEngine.Resources.Load<UnityEngine.Texture>("default_female@2x");
            }
        }

        // AddSpin needs mFriend, so it runs only on the 3D path.
        AddSpin(headTex);
    }
    private void AddSpin(UnityEngine.Texture icon)
    {
        PanelBase panel = LantaVio.Core.Singleton<UIControl>.Instance.GetPanel("FriendPanel");
        SpinWithMouse spin = panel.transform.GetComponentInChildren<SpinWithMouse>();
        spin.target = mFriend.transform;
        UITexture tex = panel.transform.GetComponentInChildren<UITexture>();
        // Only the first UITexture found under the panel receives the icon.
        tex.mainTexture = icon;
    }
	public void HideJianying()
	{
		jianyingmesh.enabled=false;
	}
	public void PlayTweenMain(bool forward)
	{
		TweenPosition tw=UnityEngine.Camera.main.gameObject.GetComponent<TweenPosition>();
		if(tw==null)
		{
			tw=UnityEngine.Camera.main.gameObject.AddComponent<TweenPosition>();
			tw.from=new UnityEngine.Vector3(0,1,5.0f);
			tw.to=new UnityEngine.Vector3(0,1,4.4f);
			tw.duration=0.5f;
			// A newly added tween asked to go backward is set to play in reverse straight away.
			if(!forward)
			{
				tw.PlayReverse();
			}
		}
		else 
		{
			if(forward)
			{
				tw.PlayForward();
			}
			else 
			{
				tw.PlayReverse();
			}
		}
        // The camera tween is destroyed after 1 second. The next call therefore re-adds it from
        // its initial state and plays it in the direction asked.
        UnityEngine.Object.Destroy(tw,1);

	}
	
	
	
	
}
