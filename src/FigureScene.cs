/// <summary>
/// Shows the player's own avatar in the figure scene and tracks whether its outfit has changed.
/// Start opens FigurePanel. CreatePlayer then runs LoadBody for a first build, or ReLoadBody to
/// swap equipment slots on an existing body. Update points the panel's mouse spin at the body once
/// mBody appears. Each loader stores the JSON it applied in Jobj if it runs to its end. Check
/// compares Jobj with AvatarUtils.equips, fills jobj_ and sets ischange. RoleCreat must follow
/// Check and sends jobj_ to be saved only when ischange is true.
/// </summary>
public class FigureScene : SceneBase
{
    /// <summary>
    /// Body instance created by LoadBody and null until then. Update watches it to attach the spin,
    /// and ReLoadBody and PlayTween both work on it, so both need a finished LoadBody first.
    /// </summary>
    private UnityEngine.GameObject mBody = null;
    /// <summary>
    /// Set once the spin has been attached, so Update calls AddSpin only once per scene.
    /// </summary>
    private bool bInited;
    /// <summary>
    /// Set by LoadBody: 0 when roleSex is "0", and 1 for any other roleSex value.
    /// </summary>
    public int sex = 0;
    /// <summary>
    /// Result of the last Check, read by RoleCreat; it stays false until a Check finds a slot that
    /// differs.
    /// </summary>
    public bool ischange = false;
    /// <summary>
    /// Slot values last applied by LoadBody or ReLoadBody, kept as the JSON they were given. It is
    /// replaced only when a loader reaches its end, so a download error leaves the previous outfit
    /// here. It starts empty, so every slot first reads as absent.
    /// </summary>
    private Newtonsoft.Json.Linq.JObject Jobj=new Newtonsoft.Json.Linq.JObject();
    /// <summary>
    /// Equipment JSON built by the last Check from the equipped items, with -1 for empty slots;
    /// RoleCreat sends it.
    /// </summary>
    private Newtonsoft.Json.Linq.JObject jobj_=new Newtonsoft.Json.Linq.JObject();
	private void Awake()
	{
	    // Registers this scene as the shared SceneBase instance; Awake runs before any Start.
	    SceneBase._instance=this;
	}
    private void Start()
    {
        
        // UIControl is initialised before the panel is loaded into it; AddSpin later calls Show on
        // this panel once a body exists.
        LantaVio.Core.Singleton<UIControl>.Instance.Init();
        LantaVio.Core.Singleton<UIControl>.Instance.LoadPanel("FigurePanel", "FigurePanel", null);
		LantaVio.Core.Singleton<UIControl>.Instance.HideAllPanel(true);
        // Sends OnLoadedEnd through the message manager after the panel setup above.
        LantaVio.Core.SingletonObject<LantaVio.Message.MessageMng>.Instance.SendMessage("OnLoadedEnd", "{\"sceneId:\": 8}");
    }

    void Update()
    {
        // AddSpin targets RoleController.Instance. LoadBody assigns mBody and adds RoleController
        // in one step with no yield between, so when Update first sees mBody that component is
        // already on the body.
        if (!bInited && null != mBody)
        {
            bInited = true;
            AddSpin();
        }
    }

   
    
    /// <summary>
    /// Builds the body from scratch, then applies the outfit slots in obj. obj must hold roleSex,
    /// because its value is read with ToString and no null check; the slot keys are optional.
    /// </summary>
    private System.Collections.IEnumerator LoadBody(Newtonsoft.Json.Linq.JObject obj)
    {
		// roleSex "0" builds body row 10000 with one skin material on every mesh. Any other value
		// builds body row 50000 with separate body, head, hair and eyes materials.
		if(obj["roleSex"].ToString()=="0")
		{
			//model
	        LantaVio.Table.Res bodyRes = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(10000);
	        // Body bundles use a plain WWW from RawPath, not the cache; each yield waits for one
	        // download to finish before the next starts.
	        UnityEngine.WWW bundle = new UnityEngine.WWW(BundleManager.RawPath + bodyRes.path + ".assetbundle");
	        yield return bundle;
	
	        LantaVio.Table.Res bodyMat = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(bodyRes.materials[0]);
	        UnityEngine.WWW matBundle = new UnityEngine.WWW(BundleManager.RawPath + bodyMat.path + ".assetbundle");
	        yield return matBundle;
	
	        // Unload(false) below frees the bundles but keeps objects already loaded from them, so
	        // these instances stay usable.
	        mBody = UnityEngine.Object.Instantiate(bundle.assetBundle.mainAsset) as UnityEngine.GameObject;
	        UnityEngine.Material mat = UnityEngine.Object.Instantiate(matBundle.assetBundle.mainAsset) as UnityEngine.Material;
	        // Every material is switched to the PQ/PQ_Skin shader with _Brightness set to 0.
	        mat.shader = UnityEngine.Shader.Find("PQ/PQ_Skin");
			mat.SetFloat("_Brightness",0);
	
	        UnityEngine.SkinnedMeshRenderer[] meshes = mBody.GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>();
	        foreach (UnityEngine.SkinnedMeshRenderer mesh in meshes)
	        {
	            // sharedMaterial puts the single material on every skinned mesh of the body.
	            mesh.sharedMaterial = mat;
	        }
	
	        mBody.AddComponent<RoleController>();
	        // x = -0.1 matches the from value PlayTween gives its position tween; the other branch
	        // places the body at the origin.
	        mBody.transform.position = new UnityEngine.Vector3(-0.1f, 0f, 0f);
	        // Turns the body 3.71 degrees about the vertical axis, the same in both branches.
	        mBody.transform.localEulerAngles = UnityEngine.Vector3.up * 3.71f;
	        bundle.assetBundle.Unload(false);
	        matBundle.assetBundle.Unload(false);
	
			sex = 0;

		}
		else 
		{
	        LantaVio.Table.Res bodyRes = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(50000);
	        UnityEngine.WWW bundle = new UnityEngine.WWW(BundleManager.RawPath + bodyRes.path + ".assetbundle");
	        yield return bundle;
	
	        LantaVio.Table.Res bodyMat = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(bodyRes.materials[0]);
	        UnityEngine.WWW matBundle = new UnityEngine.WWW(BundleManager.RawPath + bodyMat.path + ".assetbundle");
	        yield return matBundle;
	
			// Head, hair and eyes materials come from fixed rows 60001, 62001 and 63001,
			// downloaded one after another.
			LantaVio.Table.Res headMat = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(60001);
	        UnityEngine.WWW matheadBundle = new UnityEngine.WWW(BundleManager.RawPath + headMat.path + ".assetbundle");
	        yield return matheadBundle;

			LantaVio.Table.Res hairMat = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(62001);
	        UnityEngine.WWW mathairBundle = new UnityEngine.WWW(BundleManager.RawPath + hairMat.path + ".assetbundle");
	        yield return mathairBundle;

			LantaVio.Table.Res eyesMat = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(63001);
	        UnityEngine.WWW mateyesBundle = new UnityEngine.WWW(BundleManager.RawPath + eyesMat.path + ".assetbundle");
	        yield return mateyesBundle;
			
			mBody = UnityEngine.Object.Instantiate(bundle.assetBundle.mainAsset)as UnityEngine.GameObject;
            UnityEngine.Material mat = UnityEngine.Object.Instantiate(matBundle.assetBundle.mainAsset) as UnityEngine.Material;
            UnityEngine.Material mathair = UnityEngine.Object.Instantiate(mathairBundle.assetBundle.mainAsset) as UnityEngine.Material;
            UnityEngine.Material mathead = UnityEngine.Object.Instantiate(matheadBundle.assetBundle.mainAsset) as UnityEngine.Material;
            UnityEngine.Material mateyes = UnityEngine.Object.Instantiate(mateyesBundle.assetBundle.mainAsset) as UnityEngine.Material;
			
            mat.shader = UnityEngine.Shader.Find("PQ/PQ_Skin");
			mat.SetFloat("_Brightness",0);
			
            mathair.shader = UnityEngine.Shader.Find("PQ/PQ_Skin");
			mathair.SetFloat("_Brightness",0);
			
	        mathead.shader = UnityEngine.Shader.Find("PQ/PQ_Skin");
			mathead.SetFloat("_Brightness",0);
			
	
			mateyes.shader = UnityEngine.Shader.Find("PQ/PQ_Skin");
			mateyes.SetFloat("_Brightness",0);

	        UnityEngine.SkinnedMeshRenderer[] meshes = mBody.GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>();
	        foreach (UnityEngine.SkinnedMeshRenderer mesh in meshes)
	        {   
				// Meshes are matched by child object name; any mesh not named here gets the body
				// material.
				if(mesh.gameObject.name=="male_eyes-1"){mesh.sharedMaterial = mateyes;}
				else if(mesh.gameObject.name=="male_hair-1"){mesh.sharedMaterial = mathair;}
				else if(mesh.gameObject.name=="male_head-1"){mesh.sharedMaterial = mathead;}
				else mesh.sharedMaterial = mat;
	        }
	
	        mBody.AddComponent<RoleController>();

	        mBody.transform.position = UnityEngine.Vector3.zero;
	        mBody.transform.localEulerAngles = UnityEngine.Vector3.up * 3.71f;
	        // All five bundles are unloaded with false, which keeps the instantiated body and the
	        // four materials.
	        bundle.assetBundle.Unload(false);
	        matBundle.assetBundle.Unload(false);
			mathairBundle.assetBundle.Unload(false);
	        mateyesBundle.assetBundle.Unload(false);
			matheadBundle.assetBundle.Unload(false);
	
			
			sex = 1;

		}


        // resId is reused by each slot's TryParse. A slot is loaded only when it is present, is
        // not "-1" and parses to a positive integer: "11001" loads row 11001, while "0", "-1",
        // "abc" or a missing key skip that slot.
        int resId = 0;
        if (obj["hair"] != null && obj["hair"].ToString() !="-1" && int.TryParse(obj["hair"].ToString(), out resId) && resId > 0)
        {
            LantaVio.Table.Res res = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resId);
			// Slot bundles come from RawPath through the cache, with version 1.
			UnityEngine.WWW www = UnityEngine.WWW.LoadFromCacheOrDownload(BundleManager.RawPath + res.path + ".assetbundle",1);
			yield return www;
            
			// On a download error the coroutine stops here, so later slots are not applied and
			// Jobj keeps its previous value.
			if(!string.IsNullOrEmpty(www.error)){
                yield break;
            }
            // SetAvatar gets the bundle's main asset together with the row's part type, mesh name
            // and parts.
            LantaVio.AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as UnityEngine.GameObject, resId, res.partType, res.meshName, res.parts);
			www.assetBundle.Unload(false);
			// Frees assets that nothing references any more once the bundle is unloaded.
			UnityEngine.Resources.UnloadUnusedAssets();
        }

        if (obj["ornament"] != null && obj["ornament"].ToString() != "-1" && int.TryParse(obj["ornament"].ToString(), out resId) && resId > 0)
        {
            LantaVio.Table.Res res = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resId);
			UnityEngine.WWW www = UnityEngine.WWW.LoadFromCacheOrDownload(BundleManager.RawPath + res.path + ".assetbundle",1);
			yield return www;
            
			if(!string.IsNullOrEmpty(www.error)){
                yield break;
            }
            LantaVio.AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as UnityEngine.GameObject, resId, res.partType, res.meshName, res.parts);
			www.assetBundle.Unload(false);
			UnityEngine.Resources.UnloadUnusedAssets();
        }
		
		if (obj["shoe"] != null && obj["shoe"].ToString() !="-1" && int.TryParse(obj["shoe"].ToString(), out resId) && resId > 0)
		{
			LantaVio.Table.Res res = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resId);
			UnityEngine.WWW www = UnityEngine.WWW.LoadFromCacheOrDownload(BundleManager.RawPath + res.path + ".assetbundle",1);
			yield return www;
			if(!string.IsNullOrEmpty(www.error)){
				yield break;
			}
			LantaVio.AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as UnityEngine.GameObject, resId, res.partType, res.meshName, res.parts);
			www.assetBundle.Unload(false);
		}
		
		if (obj["clothes"] != null && obj["clothes"].ToString() != "-1" && int.TryParse(obj["clothes"].ToString(), out resId) && resId > 0)
		{
			LantaVio.Table.Res res = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resId);
			UnityEngine.WWW www = UnityEngine.WWW.LoadFromCacheOrDownload(BundleManager.RawPath + res.path + ".assetbundle",1);
			yield return www;

			if(!string.IsNullOrEmpty(www.error)){
				yield break;
			}
			LantaVio.AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as UnityEngine.GameObject, resId, res.partType, res.meshName, res.parts);
			www.assetBundle.Unload(false);
			UnityEngine.Resources.UnloadUnusedAssets();
		}
		
		if (obj["trousers"] != null && obj["trousers"].ToString() != "-1" && int.TryParse(obj["trousers"].ToString(), out resId) && resId > 0)
		{
			LantaVio.Table.Res res = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resId);
			UnityEngine.WWW www = UnityEngine.WWW.LoadFromCacheOrDownload(BundleManager.RawPath + res.path + ".assetbundle",1);
			yield return www;
			if(!string.IsNullOrEmpty(www.error)){
				yield break;
			}
			LantaVio.AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as UnityEngine.GameObject, resId, res.partType, res.meshName, res.parts);
			www.assetBundle.Unload(false);
			UnityEngine.Resources.UnloadUnusedAssets();
		}
		
		
		// Records the applied JSON so that Check can compare it with the equipped items.
		Jobj=obj;


        yield break;


    }
	
	/// <summary>
	/// Swaps outfit slots on the body that already exists; the body and roleSex are left as they
	/// are. It needs mBody from an earlier LoadBody.
	/// </summary>
	private System.Collections.IEnumerator ReLoadBody(Newtonsoft.Json.Linq.JObject obj)
	{
		
		int resId = 0;
		// Hair is reloaded when its value is set and not -1; ornament and shoe are checked on their
		// own, as in LoadBody.
		if (obj["hair"] != null && obj["hair"].ToString() !="-1")
		{
			if(int.TryParse(obj["hair"].ToString(), out resId) && resId > 0)
			{
				LantaVio.Table.Res res = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resId);
				UnityEngine.WWW www = null;
				// Row 11001 is loaded uncached from RawPath, and every other hair row comes from
				// HttpPath through the cache with version 1. Ornament 14001, shoe 15001 and
				// clothes 12001 follow the same rule below.
				if(resId==11001){
					www=new UnityEngine.WWW(BundleManager.RawPath + res.path + ".assetbundle");
				}else{
					www = UnityEngine.WWW.LoadFromCacheOrDownload(BundleManager.HttpPath + res.path + ".assetbundle",1);
				}
				yield return www;

				if(!string.IsNullOrEmpty(www.error)){
					yield break;
				}
				LantaVio.AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as UnityEngine.GameObject, resId, res.partType, res.meshName, res.parts);
				www.assetBundle.Unload(false);
				UnityEngine.Resources.UnloadUnusedAssets();
			}
		}
		
		if (obj["ornament"] != null && obj["ornament"].ToString() != "-1" && int.TryParse(obj["ornament"].ToString(), out resId) && resId > 0)
		{
			LantaVio.Table.Res res = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resId);
			UnityEngine.WWW www = null;
			if(resId==14001){
				www=new UnityEngine.WWW(BundleManager.RawPath + res.path + ".assetbundle");
			}else{
				www = UnityEngine.WWW.LoadFromCacheOrDownload(BundleManager.HttpPath + res.path + ".assetbundle",1);
			}
			yield return www;
			
			if(!string.IsNullOrEmpty(www.error)){
				yield break;
			}
			LantaVio.AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as UnityEngine.GameObject, resId, res.partType, res.meshName, res.parts);
			www.assetBundle.Unload(false);
		    UnityEngine.Resources.UnloadUnusedAssets();
		}
		
		if (obj["shoe"] != null && obj["shoe"].ToString() != "-1" && int.TryParse(obj["shoe"].ToString(), out resId) && resId > 0)
		{
			LantaVio.Table.Res res = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resId);
			UnityEngine.WWW www = null;
			if(resId==15001){
				www=new UnityEngine.WWW(BundleManager.RawPath + res.path + ".assetbundle");
			}else{
				www = UnityEngine.WWW.LoadFromCacheOrDownload(BundleManager.HttpPath + res.path + ".assetbundle",1);
			}
			yield return www;
			if(!string.IsNullOrEmpty(www.error)){
				yield break;
			}
			LantaVio.AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as UnityEngine.GameObject, resId, res.partType, res.meshName, res.parts);
			www.assetBundle.Unload(false);
			UnityEngine.Resources.UnloadUnusedAssets();
		}
		
		if (obj["clothes"] != null && obj["clothes"].ToString() != "-1" && int.TryParse(obj["clothes"].ToString(), out resId) && resId > 0)
		{
			LantaVio.Table.Res res = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resId);
			UnityEngine.WWW www = null;
			if(resId==12001){
				www=new UnityEngine.WWW(BundleManager.RawPath + res.path + ".assetbundle");
			}else{
				www = UnityEngine.WWW.LoadFromCacheOrDownload(BundleManager.HttpPath + res.path + ".assetbundle",1);
			}
			yield return www;
			
			if(!string.IsNullOrEmpty(www.error)){
				yield break;
			}
			LantaVio.AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as UnityEngine.GameObject, resId, res.partType, res.meshName, res.parts);
			www.assetBundle.Unload(false);
			UnityEngine.Resources.UnloadUnusedAssets();
		}
		
		if (obj["trousers"] != null && obj["trousers"].ToString() != "-1" && int.TryParse(obj["trousers"].ToString(), out resId) && resId > 0)
		{
			LantaVio.Table.Res res = LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resId);
			// Trousers always load from RawPath and use the row's own version for the cache
			// instead of 1.
			UnityEngine.WWW www = UnityEngine.WWW.LoadFromCacheOrDownload(BundleManager.RawPath + res.path + ".assetbundle",res.version);
			yield return www;
			if(!string.IsNullOrEmpty(www.error)){
				yield break;
			}
			LantaVio.AvatarUtils.SetAvatar(mBody, www.assetBundle.mainAsset as UnityEngine.GameObject, resId, res.partType, res.meshName, res.parts);
			www.assetBundle.Unload(false);
			UnityEngine.Resources.UnloadUnusedAssets();
		}


		// Reached only when no download failed; later Checks compare against this new outfit.
		Jobj=obj;
		
		
	}
    /// <summary>
    /// Shows FigurePanel and points its SpinWithMouse at the RoleController's transform. The panel
    /// must contain a SpinWithMouse.
    /// </summary>
    private void AddSpin()
    {
        PanelBase panel = LantaVio.Core.Singleton<UIControl>.Instance.GetPanel("FigurePanel");
        panel.Show(true);
        SpinWithMouse spin = panel.transform.GetComponentInChildren<SpinWithMouse>();
        spin.target = RoleController.Instance.transform;
    }
	/// <summary>
	/// With no live RoleController a full LoadBody runs; otherwise only the slots in obj are
	/// reapplied. Unity's null comparison on gameObject also treats a destroyed controller as
	/// absent.
	/// </summary>
	public void CreatePlayer(Newtonsoft.Json.Linq.JObject obj)
	{
		if (null == RoleController.Instance || null == RoleController.Instance.gameObject)
		{
			StartCoroutine(LoadBody(obj));
		}
		else
		{
			StartCoroutine(ReLoadBody(obj));
		}
	}
	public void Check()
	{
		ischange=false;
		// Every slot starts at -1, so a slot with nothing equipped compares as empty.
		Newtonsoft.Json.Linq.JObject jggg=new Newtonsoft.Json.Linq.JObject();
		jggg["hair"]=-1;
		jggg["ornament"]=-1;
		jggg["shoe"]=-1;
		jggg["clothes"]=-1;
		jggg["trousers"]=-1;
		
		// Part types map to slots: 14 is hair, 18 ornament, 19 shoe, 15 or 16 clothes and 17
		// trousers. Other types, and ids with no Res row, are ignored. When two items share a
		// slot, the one enumerated last wins.
		foreach (System.Collections.Generic.KeyValuePair<int, LantaVio.AvatarUtils.EquipInfo> kvp in LantaVio.AvatarUtils.equips)
		{
			int resid=kvp.Value.resId;
			LantaVio.Table.Res res=LantaVio.Core.Singleton<LantaVio.Table.TablePool>.Instance.GetDataByKey<LantaVio.Table.Res>(resid);
			if(res!=null)
			{
				switch (res.partType)
				{
					case 14:
						jggg["hair"]=resid;
						UnityEngine.Debug.Log("CheckRoleCreated hair: "+resid);
						break;
					case 18:
						jggg["ornament"]=resid;
						UnityEngine.Debug.Log("CheckRoleCreated ornament: "+resid);
						break;
					case 19:
						jggg["shoe"]=resid;
						UnityEngine.Debug.Log("CheckRoleCreated shoe: "+resid);
						break;
					case 15:
					case 16:
						jggg["clothes"]=resid;
						UnityEngine.Debug.Log("CheckRoleCreated clothes: "+resid);
						break;
					case 17:
						jggg["trousers"]=resid;
						UnityEngine.Debug.Log("CheckRoleCreated action: "+resid);
						break;
					default:
						break;
				}
			}
		}
		UnityEngine.Debug.Log(jggg.ToString());
		UnityEngine.Debug.Log(Jobj.ToString());
		// Each slot counts as unchanged when both sides are absent or -1, or when their strings
		// match; a slot absent from Jobj matches no equipped value. A slot value that is not an
		// integer makes the int cast throw.
		if(((Jobj["hair"]==null||(int)Jobj["hair"]==-1)&&(int)jggg["hair"]==-1)|| (string)Jobj["hair"]==jggg["hair"].ToString())
		{
			// Example: a Jobj hair of "11001" and an equipped part of type 14 with id 11001 give
			// "11001" on both sides, so hair counts as unchanged and the ornament is compared
			// next.
			if(((Jobj["ornament"]==null||(int)Jobj["ornament"]==-1)&&(int)jggg["ornament"]==-1)||(string)Jobj["ornament"]==jggg["ornament"].ToString())
			{
				if(((Jobj["shoe"]==null||(int)Jobj["shoe"]==-1)&&(int)jggg["shoe"]==-1)||(string)Jobj["shoe"]==jggg["shoe"].ToString())
				{
					if(((Jobj["clothes"]==null||(int)Jobj["clothes"]==-1)&&(int)jggg["clothes"]==-1)||(string)Jobj["clothes"]==jggg["clothes"].ToString())
					{
						if(((Jobj["trousers"]==null||(int)Jobj["trousers"]==-1)&&(int)jggg["trousers"]==-1)||(string)Jobj["trousers"]==jggg["trousers"].ToString())
						{
							ischange=false;
						}
						else 
						{
							ischange=true;
						}
					}
					else 
					{
						ischange=true;
					}
				}
				else 
				{
					ischange=true;
				}
			}
			else 
			{
				ischange=true;
			}
		}
		else 
		{
			// The first differing slot decides the result, and the slots after it are not
			// compared.
			ischange=true;
		}
		// jobj_ is replaced even when nothing changed, so it always holds the latest equipped
		// state.
		jobj_=jggg;
	}
	/// <summary>
	/// Depends on the last Check; call Check first, or ischange and jobj_ are stale. Before any
	/// Check, ischange is false and nothing is sent.
	/// </summary>
	public void RoleCreat()
	{
		if(ischange)
		{
			LantaVio.Core.SingletonObject<LantaVio.Message.MessageMng>.Instance.SendMessage("ReqSavePlayerModel", jobj_.ToString());
		}
	}
	

	
    /// <summary>
    /// Needs mBody. The first call only creates the tweens: position moves from (-0.1, 0, 0) to
    /// (-0.45, 0, 0) in 0.1 seconds. Later calls play both tweens forward, or both in reverse.
    /// </summary>
    public void PlayTween(bool forward)
    {
		TweenPosition tw=mBody.GetComponent<TweenPosition>();
		TweenRotation rt=mBody.GetComponent<TweenRotation>();
		if(tw==null)
		{
			tw=mBody.AddComponent<TweenPosition>();
			tw.from=UnityEngine.Vector3.left*0.1f;
			tw.to=UnityEngine.Vector3.left*0.45f;
			tw.duration=0.1f;
			// TweenRotation is added only together with the position tween, so rt is non-null
			// whenever tw is found.
			rt=mBody.AddComponent<TweenRotation>();
		}
		else 
		{
			if(forward)
			{
				tw.PlayForward();
				rt.PlayForward();
			}
			else 
			{
				rt.PlayReverse();
				tw.PlayReverse();
			}
		}
    }
}
