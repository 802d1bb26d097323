/*
 * Sets up the room scene and builds the owner's character. It picks a girl or boy body and
 * matching "jianying" material from the resource id, instantiates the body from a local
 * AssetBundle, and hands its outfit parts to a new RoleController. The role stays inactive until
 * that controller has loaded every listed part; mainPlay then hides the "jianying" mesh again.
 */
using UnityEngine;
using System.Collections.Generic;
using LantaVio;
using LantaVio.Core;
using LantaVio.Common;
using LantaVio.Message;
using LantaVio.Table;

public class RoomScene : SceneBase  {

	GameObject mOwner;
	private MeshRenderer jianyingmesh;
	int rolesex;
	// Use this for initialization
	void Start () {
		Singleton<UIControl>.Instance.Init ();
		jianyingmesh = GameObject.Find("jianying").GetComponent<MeshRenderer>();
		jianyingmesh.enabled = false;
		SingletonObject<MessageMng>.Instance.SendMessage("OnLoadedEnd","{\"sceneId:\": 12}");
	}

	public void HideJianying(){
		jianyingmesh.enabled = false;
	}

	public void CreateOwnerRole(int resId,int[] parts)
	{
		Debug.Log("resId is :"+resId);
		string loadPath;
		// Only this exact id selects the girl body, material and rolesex 1. Every other id gets
		// the boy set.
		if(resId == 1000010000)
		{
			Debug.Log("jianying0 !!!!!!!!");
			jianyingmesh.material = Resources.Load<Material>("jianying0");
			jianyingmesh.enabled = true;
			rolesex = 1;
			loadPath = "girl";
		}else{
			Debug.Log("jianying1 !!!!!!!!");
			jianyingmesh.material = Resources.Load<Material>("jianying1");
			jianyingmesh.enabled = true;
			rolesex = 0;
			loadPath = "boy";
		}
		Res res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
		// load base body.
		string bundlePath = Application.persistentDataPath + "/"+loadPath;
		AssetBundle bundle = AssetBundle.LoadFromFile(bundlePath);

		GameObject obj = bundle.LoadAsset (loadPath) as GameObject;
		mOwner = Instantiate (obj) as GameObject;
		mOwner.name = "OwnerRole";
	
		
		SkinnedMeshRenderer[] bodyPartsList = mOwner.GetComponentsInChildren<SkinnedMeshRenderer> ();
		foreach (var part in bodyPartsList) {
			part.sharedMaterial.shader = Shader.Find("PQ/PQ_Skin");
		}
		// Adding the component to the still-active object runs its Awake at once, so the new
		// controller becomes RoleController.Instance.
		RoleController mRoleController = mOwner.AddComponent<RoleController> ();
		mOwner.SetActive (false);
		mOwner.transform.position = new Vector3 (0.32f, 0, 0);
		mOwner.transform.localEulerAngles = Vector3.up * -13f;
		
		// Passing false frees the bundle's file data but keeps the loaded prefab and the instance
		// made from it.
		bundle.Unload (false);
		
		List<int> BundleList = new List<int>(parts);
		mRoleController.AddDownBundleList(BundleList);
		
		for (int i = 0; i < parts.Length; i++) {
			
			if (parts [i] > 0) {
				Res mRes = Singleton<TablePool>.Instance.GetDataByKey<Res> (parts[i]);
				mRoleController.LoadPartC (mRes.path, parts[i], mRes.partType, mRes.meshName, mRes.parts, mRes.version);
			}
		}
		
		
		
	}

}
