/*
 * Builds a pair of avatars facing each other for a dialog scene and switches which one is
 * highlighted. LoadCouplePlayers picks a girl or boy bundle for each side by role id, instantiates
 * both avatars inactive, and loads their parts through each RoleController. Two jianying mesh
 * renderers get a matching material and are shown until HideJianying turns one off.
 * ChangeActivePlayer and ChangeUserInput inject messages into MessageMng, while SetActivePlayer
 * and OnUserInput change the avatars and camera directly. Both avatars are destroyed when the
 * component is disabled.
 */
using RenderHeads.Media.AVProVideo;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LantaVio.Core;
using LantaVio.Table;
using LantaVio.Message;
using LantaVio.Avatar.LookAt;
using LantaVio.Utils;
using PQ;

public class DialogScene : SceneBase
{
	GameObject mLeftPlayer;
	GameObject mRightPlayer;
	bool bLeftActive = true;
	bool bUserInput;
	/// <summary>
	/// Found by name in Start and hidden there; LoadCouplePlayers assigns their material and
	/// enables them.
	/// </summary>
	MeshRenderer jianyingleft;
	MeshRenderer jianyingright;
	int rightsex;
	int leftsex;

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		UIControl.Instance.Init ();

		// GameObject.Find returns only active objects, so objects named jianyingleft and
		// jianyingright must be active when Start runs.
		jianyingleft = GameObject.Find("jianyingleft").GetComponent<MeshRenderer>();
		jianyingright = GameObject.Find("jianyingright").GetComponent<MeshRenderer>();
		jianyingleft.enabled = false;
		jianyingright.enabled = false;
		MessageMng.Instance.SendMessage("OnLoadedEnd","{\"sceneId:\": 6}");
	}

	void Update()
	{
	
	}

	public void CreatePlayers(int leftId, int[] leftParts, int rightId, int[] rightParts)
	{
		// Runs synchronously, so both avatars exist when this returns.
		LoadCouplePlayers(leftId, leftParts, rightId, rightParts);
	}

	public void ChangeActivePlayer()
	{
		if(mLeftPlayer!= null && mRightPlayer!= null)
		{
			if(bLeftActive)
			{
				MessageMng.Instance.OnMessageRecieved("{\"RepDialogAct\": {\"side\": \"right\"}}");
			}
			else
			{
				MessageMng.Instance.OnMessageRecieved("{\"RepDialogAct\": {\"side\": \"left\",\"action\":\"5\"}}");
			}
		}
	}

	public void ChangeUserInput()
	{
		if(bUserInput)
		{
			MessageMng.Instance.OnMessageRecieved("{\"RepUserInput\": {\"keyboard\": \"down\"}}");
		}
		else
		{
			MessageMng.Instance.OnMessageRecieved("{\"RepUserInput\": {\"keyboard\": \"up\"}}");
		}
	}

	public void OnUserInput(bool on)
	{
		bUserInput = on;
		if(on)
		{
		     Camera.main.transform.position = new Vector3(0, 0.8f, 2.21f);
		}
		else
		{
			Camera.main.transform.position = new Vector3(0, 1.1f, 2.21f);
		}
	}

	/// <summary>
	/// The active side is scaled to 1.03 and the other to 1, with no material change. An act of 0
	/// plays the dialog animation; other values go to PlayFaceAnim. Both avatars must already be
	/// created.
	/// </summary>
	public void SetActivePlayer(bool left, int act)
	{
		bLeftActive = left;
		if(left)
		{
			mLeftPlayer.transform.localScale = Vector3.one * 1.03f;
			mRightPlayer.transform.localScale = Vector3.one ;

			RoleController rc = mLeftPlayer.GetComponent<RoleController>();
			if(act == 0)
			{
				rc.PlayDialogAnim();
			}
			else
			{
				rc.PlayFaceAnim(act);
              
			}
		}
		else
		{
			mLeftPlayer.transform.localScale = Vector3.one;
			mRightPlayer.transform.localScale = Vector3.one * 1.03f;

			RoleController rc = mRightPlayer.GetComponent<RoleController>();
			if(act == 0)
			{
				rc.PlayDialogAnim();
			}
			else
			{
				rc.PlayFaceAnim(act);
			}
		}
		
	}

	void LoadCouplePlayers(int leftId, int[] leftParts, int rightId, int[] rightParts)
	{
		string  assetbundleLeft;
		// Only id 1000010000 selects the girl bundle and material jianying0; any other id selects
		// boy and jianying1.
		if(leftId == 1000010000)
		{
			jianyingleft.material = Resources.Load<Material>("jianying0");
			jianyingleft.enabled = true;
			leftsex = 1;
			assetbundleLeft = "girl";
		}
		else
		{
			jianyingleft.material = Resources.Load<Material>("jianying1");
			jianyingleft.enabled = true;
			leftsex = 0;
			assetbundleLeft = "boy";
		}
		string  assetbundleRight;
		if(rightId == 1000010000)
		{
			jianyingright.material = Resources.Load<Material>("jianying0");
			jianyingright.enabled = true;
			rightsex = 1;
			assetbundleRight = "girl";
		}
		else
		{
			jianyingright.material = Resources.Load<Material>("jianying1");
			jianyingright.enabled = true;
			rightsex = 0;
			assetbundleRight= "boy";
		}

		Debug.Log ("CREAT----");
		Res resLeft = TablePool.Instance.GetDataByKey<Res>(leftId);
		string AssetbundlePath = Application.persistentDataPath + "/" + assetbundleLeft;
		AssetBundle ab = AssetBundle.LoadFromFile (AssetbundlePath);
		GameObject go = ab.LoadAsset(assetbundleLeft) as GameObject;
		mLeftPlayer = GameObject.Instantiate (go);

		mLeftPlayer.name = "LeftRole";
		mLeftPlayer.transform.position = Vector3.right * 0.34f;
		mLeftPlayer.transform.localEulerAngles = Vector3.up * -20f;
		RoleController rleft = mLeftPlayer.AddComponent<RoleController>();
		rleft.Israndon = false;
		List<int> leftPartslist =new List<int> (leftParts);
		// The controller receives the full part list before the positive ids are loaded one by one
		// below.
		rleft.AddDownBundleList(leftPartslist);
		SkinnedMeshRenderer[] meshesleft  = mLeftPlayer.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (var mesh in meshesleft )
		{
			mesh.sharedMaterial.shader = Shader.Find("PQ/PQ_Skin");
		}
		// The avatar is left inactive when loading finishes.
		mLeftPlayer.gameObject.SetActive (false);
		for (int i = 0; i < leftParts.Length; i++)
		{
			if (leftParts[i] > 0)
			{
				Res res = TablePool.Instance.GetDataByKey<Res>(leftParts[i]);
				mLeftPlayer.GetComponent<RoleController>().LoadPartC(res.path, leftParts[i], res.partType, res.meshName, res.parts, res.version);
			}
		}
		// The left bundle is unloaded before the right one is opened. Unload(false) keeps the
		// instantiated avatar.
		ab.Unload (false);


		Res resRight = TablePool.Instance.GetDataByKey<Res>(rightId);
		AssetbundlePath = Application.persistentDataPath + "/" + assetbundleRight;
		ab = AssetBundle.LoadFromFile (AssetbundlePath);
		 go = ab.LoadAsset(assetbundleRight) as GameObject;
		mRightPlayer = GameObject.Instantiate (go);

		mRightPlayer.name = "RightRole";
		mRightPlayer.transform.position = Vector3.left * 0.34f;
		mRightPlayer.transform.localEulerAngles = Vector3.up * 20f;
		ab.Unload (false);
		// Runs after both bundles are unloaded, releasing assets that nothing references any more.
		Resources.UnloadUnusedAssets ();
		SkinnedMeshRenderer[] meshesright  = mRightPlayer.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (var mesh in meshesright )
		{
			mesh.sharedMaterial.shader = Shader.Find("PQ/PQ_Skin");
		}
		RoleController rright =  mRightPlayer.AddComponent<RoleController>();
		List<int> rightPartslist =new List<int> (rightParts);
		rright.AddDownBundleList(rightPartslist);
		rright.Israndon = false;
		mRightPlayer.gameObject.SetActive (false);
		for (int i = 0; i < rightParts.Length; i++)
		{
			if (rightParts[i] > 0)
			{
				Res res = TablePool.Instance.GetDataByKey<Res>(rightParts[i]);
				mRightPlayer.GetComponent<RoleController>().LoadPartC(res.path, rightParts[i], res.partType, res.meshName, res.parts, res.version);
			}
		}
	}

	public void HideJianying(bool right)
	{
		if (right)
			jianyingright.enabled = false;
		else
			jianyingleft.enabled = false;
	}

	/// <summary>
	/// Disabling this component destroys both avatars. The null checks cover a disable that happens
	/// before CreatePlayers.
	/// </summary>
	void OnDisable()
	{
		if(mRightPlayer!= null)
		{
			GameObject.Destroy(mRightPlayer);
		}
		if(mLeftPlayer!=null)
		{
			GameObject.Destroy(mLeftPlayer);
		}
	}

}
