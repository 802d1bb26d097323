/*
 * Builds avatar models for an AR page and controls them, parenting each one under a scene object
 * named ImageTarget. Start finds the targets. When RoleDataMng holds a saved role, LoadBody
 * creates one avatar from a bundle file and dresses it part by part from that JSON. CreatePlayers
 * instead builds a left and right pair from Resources prefabs. The other public methods act on the
 * stored avatars, so the matching build must run first; SetPose needs mLeftPlayer, and
 * SetActivePlayer needs both avatars. Screenshots are written to disk and their path is reported
 * through MessageMng.
 */
using RenderHeads.Media.AVProVideo;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using LantaVio;
using LantaVio.Core;
using LantaVio.Table;
using LantaVio.Message;
using LantaVio.Avatar;

public class ARScene : SceneBase
{
	/// <summary>
	/// These avatar instances are shared by every method below. mLeftPlayer comes from either
	/// LoadBody or LoadCouplePlayers, while mRightPlayer comes only from LoadCouplePlayers.
	/// </summary>
	GameObject mLeftPlayer;
	GameObject mRightPlayer;
	/// <summary>
	/// Holds the side last made active by SetActivePlayer. ChangeActivePlayer reads it to request
	/// the opposite side.
	/// </summary>
	bool bLeftActive = true;
	/// <summary>
	/// Set only through OnUserInput and false by default. ChangeUserInput reads it to pick the
	/// keyboard message.
	/// </summary>
	bool bUserInput;
	/// <summary>
	/// LoadBody sets this from roleSex ("1" gives 1, "0" gives 0) and then reads it to choose the
	/// default hair. It stays 0 when roleSex is absent or holds another value.
	/// </summary>
	public int sex;
	private bool startdownload = false;

	/// <summary>
	/// Parent of every avatar this scene creates, and the root whose children OnModelLoaded
	/// switches off.
	/// </summary>
	GameObject mImageTarget;
	GameObject mImageTarget2;


	void Awake()
	{
		// Stores this scene in the inherited _instance field during Awake, which Unity runs before
		// Start.
		_instance = this;
	}

	void Start()
	{
		UIControl.Instance.Init ();
		// GameObject.Find returns only active objects, so active objects named ImageTarget and
		// ImageTarget2 must exist when Start runs; every avatar is later parented to mImageTarget.
		mImageTarget = GameObject.Find ("ImageTarget");
		mImageTarget2 = GameObject.Find ("ImageTarget2");
		MessageMng.Instance.SendMessage("OnLoadedEnd","{\"sceneId:\": 11}");
		// The avatar is built at once only when a saved role is present; otherwise it waits for
		// CreateRolePlayer or CreatePlayers.
		if(RoleDataMng.Instance.Firstlist!=null)
		{
			CreateRolePlayer (RoleDataMng.Instance.Firstlist);
		}
	}

	public void CreateRolePlayer(JObject obj)
	{
		LoadBody(obj);
	}

	/// <summary>
	/// Creates the single avatar from a bundle file chosen by roleSex, then attaches each outfit
	/// part listed in the JSON. The body must come first, because every part load goes through the
	/// RoleController added to mLeftPlayer.
	/// </summary>
	void LoadBody(JObject obj)
	{
		Res resleft=null;
		Res resright = null;
		string assetbudleName = string.Empty;
		if(obj.Property("roleSex")!=null)
		{
			Debug.Log ("yes");
			if (obj ["roleSex"].ToString () == "1") {
				resleft = TablePool.Instance.GetDataByKey<Res>(1000010000);
				resright = TablePool.Instance.GetDataByKey<Res>(2000020000);
				sex = 1;
				assetbudleName = "girl";
			} else if (obj ["roleSex"].ToString () == "0") {
				resleft = TablePool.Instance.GetDataByKey<Res>(2000020000);
				resright = TablePool.Instance.GetDataByKey<Res>(1000010000);
				sex = 0;
				assetbudleName = "boy";
			}	
			startdownload = true;
			string AssetbundlePath = Application.persistentDataPath + "/" + assetbudleName;
			// The bundle file and the asset inside it share one name. For example, roleSex "0"
			// reads persistentDataPath/boy and loads the asset boy from it.
			AssetBundle ab = AssetBundle.LoadFromFile (AssetbundlePath);
			GameObject go = ab.LoadAsset(assetbudleName) as GameObject;
			mLeftPlayer = GameObject.Instantiate (go);

			SkinnedMeshRenderer[] meshesleft  = mLeftPlayer.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (var mesh in meshesleft )
			{
				// Assigning the shader on sharedMaterial changes the material itself, so every
				// renderer that uses that material gets the PQ/PQ_Skin shader.
				mesh.sharedMaterial.shader = Shader.Find("PQ/PQ_Skin");
			}
			RoleController rleft = mLeftPlayer.AddComponent<RoleController>();
			mLeftPlayer.gameObject.SetActive (false);
			// The position is set in world space before parenting, and assigning transform.parent
			// keeps that world position. The rotation on the next lines is set after parenting, so
			// it is local to the image target.
			mLeftPlayer.transform.position = new Vector3 (0, 0, -0.4f);
			mLeftPlayer.transform.parent = mImageTarget.transform;
			mLeftPlayer.transform.localEulerAngles = new Vector3 (-5f, -180, 0);
			// Unload(false) frees the bundle but keeps the instantiated avatar and the assets it
			// already uses.
			ab.Unload (false);
		}

		#region body and faceparts

		int partid = 0;
		//-1是在界面上未选择任何部件，而是的是选择了空时。 
		if(obj.Property("hair")!=null )
		{
			// A hair value other than -1 or 0 is parsed as a part id. A value of -1 or 0 falls to
			// the else branch and loads a default hair, so unlike the other slots an empty choice
			// still loads a part. A non-numeric value loads nothing.
			if(obj["hair"].ToString()!="-1"&&obj["hair"]!=null&&obj["hair"].ToString()!="0")
			{
				if(int.TryParse(obj["hair"].ToString(),out partid)&&partid>0)
				{
					Res part = TablePool.Instance.GetDataByKey<Res>(partid);
					mLeftPlayer.GetComponent<RoleController>().LoadPart(part.path,partid, part.partType,part.meshName,part.parts,part.version);
				}
			}else
			{
				// Depends on sex having been set from roleSex above: sex 1 gets default part 90,
				// and any other value gets part 134.
				if(sex==1)
				{
					Res part = TablePool.Instance.GetDataByKey<Res>(90);
					mLeftPlayer.GetComponent<RoleController>().LoadPart(part.path,90, part.partType,part.meshName,part.parts,part.version);
				}else
				{
					Res part = TablePool.Instance.GetDataByKey<Res>(134);
					mLeftPlayer.GetComponent<RoleController>().LoadPart(part.path,134, part.partType,part.meshName,part.parts,part.version);
				}

			}


		}

		// Glove, shoe, clothes and trousers follow one rule: the value must parse as a positive
		// integer. A value of -1, 0 or non-numeric text loads nothing.
		if(obj.Property("glove")!=null)
		{   if(obj["glove"].ToString()!="-1" && obj["glove"]!=null && int.TryParse(obj["glove"].ToString(),out partid)&&partid>0)
			{
				Res part = TablePool.Instance.GetDataByKey<Res>(partid);
				mLeftPlayer.GetComponent<RoleController>().LoadPart(part.path,partid, part.partType,part.meshName,part.parts,part.version);
			}
		}

		//鞋
		if(obj.Property("shoe")!=null)
		{   if(obj["shoe"].ToString()!="-1" && obj["shoe"]!=null && int.TryParse(obj["shoe"].ToString(),out partid)&&partid>0)
			{
				Res part = TablePool.Instance.GetDataByKey<Res>(partid);
				mLeftPlayer.GetComponent<RoleController>().LoadPart(part.path,partid, part.partType,part.meshName,part.parts,part.version);
			}
		}
		//衣
		if(obj.Property("clothes")!=null)
		{   if(obj["clothes"].ToString()!="-1" && obj["clothes"]!=null && int.TryParse(obj["clothes"].ToString(),out partid)&&partid>0)
			{
				Res part = TablePool.Instance.GetDataByKey<Res>(partid);
				mLeftPlayer.GetComponent<RoleController>().LoadPart(part.path,partid, part.partType,part.meshName,part.parts,part.version);
			}
		}

		//裤
		if(obj.Property("trousers")!=null)
		{   if(obj["trousers"].ToString()!="-1" && obj["trousers"]!=null && int.TryParse(obj["trousers"].ToString(),out partid)&&partid>0)
			{
				Res part = TablePool.Instance.GetDataByKey<Res>(partid);
				mLeftPlayer.GetComponent<RoleController>().LoadPart(part.path,partid, part.partType,part.meshName,part.parts,part.version);
			}
		}

		//饰品 201~211
		if(obj.Property("ornament")!=null)
		{   if(obj["ornament"].ToString()!="-1" && obj["ornament"]!=null)
			{
				// The ornament value is itself JSON text: an array of objects keyed by slot
				// numbers written as strings. For example, [{"203":"555"}] loads part 555 and
				// skips every other slot.
				if(obj["ornament"].ToString()!="0"&&obj["ornament"].ToString()!=string.Empty)
				{
					JObject orna = new JObject ();
					JArray  orlist = new JArray ();
					orlist = JArray.Parse (obj ["ornament"].ToString ());
					for(int i=0;i<orlist.Count;i++)
					{
						orna = orlist [i] as JObject;
						// Checks slots 201 through 211 inclusive, eleven keys per object; keys
						// outside that range are ignored.
						for(int j=201;j<212;j++)
						{
							if(orna.Property(j.ToString()) != null && orna[j.ToString()].ToString()!="-1"&& orna[j.ToString()].ToString()!="0"&&orna[j.ToString()].ToString()!=string.Empty&& int.TryParse(orna[j.ToString()].ToString(),out partid)&&partid>0)
							{
								Res part = TablePool.Instance.GetDataByKey<Res>(partid);
								mLeftPlayer.GetComponent<RoleController>().LoadPart(part.path,partid, part.partType,part.meshName,part.parts,part.version);
							}
						}
					}
				}
			}
		}
		#endregion

	}

	/// <summary>
	/// LoadCouplePlayers reaches no yield before its end, so both avatars exist by the time
	/// StartCoroutine returns.
	/// </summary>
	public void CreatePlayers(int leftId, int[] leftParts, int rightId, int[] rightParts)
	{
		StartCoroutine(LoadCouplePlayers(leftId, leftParts, rightId, rightParts));
	}

	public void ChangeActivePlayer()
	{
		// Does nothing until both avatars exist. Otherwise it injects a RepDialogAct message as if
		// it had been received, asking for the side opposite to bLeftActive; only the switch back
		// to left carries action 5.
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
		// Input mode changes only the main camera's height: 0.8 while input is on and 1.1 while it
		// is off, with x at 0 and z at 2.21.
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
	/// Highlights one avatar of the pair. The active one is scaled to 1.03 and given _Brightness 0,
	/// and the other returns to scale 1 with _Brightness -0.5. Needs both avatars, so it only works
	/// after CreatePlayers. An act of 0 plays the dialog animation; any other value goes to
	/// PlayFaceAnim.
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
			SkinnedMeshRenderer[] meshes = mLeftPlayer.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach(var mesh in meshes)
			{
				// _Brightness is written to sharedMaterial, so it applies to every renderer that
				// uses the same material, not only this avatar.
				mesh.sharedMaterial.SetFloat("_Brightness", 0);
			}

			meshes = mRightPlayer.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach(var mesh in meshes)
			{
				mesh.sharedMaterial.SetFloat("_Brightness", -0.5f);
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
			SkinnedMeshRenderer[] meshes = mLeftPlayer.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach(var mesh in meshes)
			{
				mesh.sharedMaterial.SetFloat("_Brightness", -0.5f);
			}

			meshes = mRightPlayer.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach(var mesh in meshes)
			{
				mesh.sharedMaterial.SetFloat("_Brightness", 0);
			}
		}

	}

	/// <summary>
	/// Builds the left and right avatars from Resources prefabs at the paths given by the Res
	/// table. It then loads each positive part id onto them with LoadPartC and skips ids of 0 or
	/// less. Each avatar gets a RoleController with Israndon set to false.
	/// </summary>
	IEnumerator LoadCouplePlayers(int leftId, int[] leftParts, int rightId, int[] rightParts)
	{
		Debug.Log ("CREAT----");
		Res resLeft = TablePool.Instance.GetDataByKey<Res>(leftId);
		Debug.Log ("leftRes.path:" + resLeft.path.ToString ());

		string assetName = AvatarUtils.GetAssetNameFromPath(resLeft.path);

		mLeftPlayer = GameObject.Instantiate(Resources.Load(resLeft.path)) as GameObject;
		mLeftPlayer.name = "LeftRole";
		mLeftPlayer.transform.position = Vector3.right * 0.34f;
		// The rotation is set while the avatar is still unparented, so -170 degrees is in world
		// space. Reparenting then keeps the world position and rotation.
		mLeftPlayer.transform.localEulerAngles = Vector3.up * -170f;
		mLeftPlayer.AddComponent<RoleController>();
		mLeftPlayer.GetComponent<RoleController> ().Israndon = false;
		mLeftPlayer.transform.parent = mImageTarget.transform;
		 SkinnedMeshRenderer[] meshesleft  = mLeftPlayer.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (var mesh in meshesleft )
		{
			mesh.sharedMaterial.shader = Shader.Find("PQ/PQ_Skin");
		}
		for (int i = 0; i < leftParts.Length; i++)
		{
			if (leftParts[i] > 0)
			{
				Res res = TablePool.Instance.GetDataByKey<Res>(leftParts[i]);
				mLeftPlayer.GetComponent<RoleController>().LoadPartC(res.path, leftParts[i], res.partType, res.meshName, res.parts, res.version);
			}
		}

		Res resRight = TablePool.Instance.GetDataByKey<Res>(rightId);
		assetName = AvatarUtils.GetAssetNameFromPath(resRight.path);

		mRightPlayer = GameObject.Instantiate(Resources.Load(resRight.path)) as GameObject;
		mRightPlayer.name = "RightRole";
		// Placed opposite the left avatar at x -0.34 and turned 90 degrees, then parented to the
		// same target.
		mRightPlayer.transform.position = Vector3.left * 0.34f;
		mRightPlayer.transform.localEulerAngles = Vector3.up * 90f;
		mRightPlayer.transform.parent = mImageTarget.transform;

		SkinnedMeshRenderer[] meshesright  = mRightPlayer.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (var mesh in meshesright )
		{
			mesh.sharedMaterial.shader = Shader.Find("PQ/PQ_Skin");
		}
		mRightPlayer.AddComponent<RoleController>();
		mRightPlayer.GetComponent<RoleController> ().Israndon = false;


		for (int i = 0; i < rightParts.Length; i++)
		{
			if (rightParts[i] > 0)
			{
				Res res = TablePool.Instance.GetDataByKey<Res>(rightParts[i]);
				mRightPlayer.GetComponent<RoleController>().LoadPartC(res.path, rightParts[i], res.partType, res.meshName, res.parts, res.version);
			}
		}
		yield break;
	}
	public 	void OnModelLoaded()
	{
		// The true argument includes inactive children, so every renderer, collider and audio
		// source under the image target is switched off, active or not.
		Renderer[] renderers = mImageTarget.GetComponentsInChildren<Renderer>(true);
		Collider[] colliders = mImageTarget.GetComponentsInChildren<Collider>(true);
		AudioSource[] audios = mImageTarget.GetComponentsInChildren<AudioSource>(true);
		foreach(Renderer rendererComponent in renderers)
		{
			rendererComponent.enabled = false;
		}
		foreach(Collider collider in colliders)
		{
			collider.enabled = false;
		}
		foreach(AudioSource audio in audios)
		{
			audio.enabled = false;
		}
	}
	public void SetPose(int poseid)
	{
		// Poses only the left avatar. The if(rc) check covers a missing RoleController, but
		// mLeftPlayer must already exist.
		RoleController rc = mLeftPlayer.GetComponent<RoleController>();
		if(rc)
		{
			rc.PlayARposeanim (poseid);
		}
	}

	public void Printpicture()
	{
		StartCoroutine (Prin ());
	}

	/// <summary>
	/// Saves a screenshot under a fixed name, so each call overwrites the last one, then reports
	/// the full path. The half-second wait gives the file time to be written, because
	/// Application.CaptureScreenshot takes the picture at the end of the frame.
	/// </summary>
	IEnumerator Prin()
	{
		string fileDirectory = BundleManager.DataPath + "CaptureScreenshot/";
		if (!Directory.Exists (fileDirectory)) 
		{
			Directory.CreateDirectory (fileDirectory);
		}	
		string fileName = "CaptureScreenshot/ARpictrue.png"; 	
		Application.CaptureScreenshot (fileName);
		LogManager.Log ("CaptureScreenshot: " + fileName);	
		yield return new WaitForSeconds (0.5f);
		// The reported path joins BundleManager.DataPath with the relative name, giving DataPath
		// followed by CaptureScreenshot/ARpictrue.png.
		MessageMng.Instance.SendMessage("ReqARPageScreenShotSuccess", "{\"path\": \"" +  BundleManager.DataPath + fileName + "\"}");
		Debug.Log ("RepScreenShot::{\"path\": \"" +  BundleManager.DataPath + fileName + "\"}");
	}

	/// <summary>
	/// Replays a fixed pose sequence through the message handler. After 3 s it sends pose 1, then
	/// every 2 s it sends -1, 2, -1, 3, -1, so each pose is followed by -1.
	/// </summary>
	IEnumerator testpose()
	{
		yield return new WaitForSeconds (3f);
		MessageMng.Instance.OnMessageRecieved ("{\"RepARPagePose\": {\"pose\":1}}");
		yield return new WaitForSeconds (2f);
		MessageMng.Instance.OnMessageRecieved ("{\"RepARPagePose\": {\"pose\":-1}}");
		yield return new WaitForSeconds (2f);
		MessageMng.Instance.OnMessageRecieved ("{\"RepARPagePose\": {\"pose\":2}}");
		yield return new WaitForSeconds (2f);
		MessageMng.Instance.OnMessageRecieved ("{\"RepARPagePose\": {\"pose\":-1}}");
		yield return new WaitForSeconds (2f);
		MessageMng.Instance.OnMessageRecieved ("{\"RepARPagePose\": {\"pose\":3}}");
		yield return new WaitForSeconds (2f);
		MessageMng.Instance.OnMessageRecieved ("{\"RepARPagePose\": {\"pose\":-1}}");

	}
}
