/*
 * Drives a character's Animator and AudioSource, and assembles the character's body from
 * downloaded or Resources parts. Update runs a random idle animation on a timer and starts the
 * photo sequence when the main scene asks for one. LoadPart, LoadPartC and LoadPartR request parts
 * through DownloadMng. Their callbacks attach each part via AvatarUtils. LoadPart without a sprite
 * and LoadPartC count parts down in ReBundleList; when the list empties they set isload, activate
 * the object and call mainPlay so the current scene can react.
 */
using UnityEngine;
using System;
using LantaVio;
using LantaVio.Core;
using System.Collections.Generic;

public class RoleController : MonoBehaviour {

	/// <summary>
	/// Seconds of accumulated idle time before Update plays another random "show" animation.
	/// </summary>
	private const float idleCooldown = 15f;

	public bool isload;
	private static RoleController _instance = null;
	/// <summary>
	/// Fifteen child names; createNakedBody loads one Resources prefab per name under the Girl or
	/// Boy folder.
	/// </summary>
	public static readonly string[] GSnakedBodyPart = { "belly", "bigarm", "calf", "chest", "crotch", "eyes", "foot", "forearm", "hairY", "hand", "head", "knee", "leg", "shoulder", "sole" };

	public static RoleController Instance {
		
		get {
			return _instance;
		}
		
	}
	
	/// <summary>
	/// Leaves Instance null until another controller wakes, and Update skips idle animations while
	/// it is null.
	/// </summary>
	public static void ResetRole() {
		_instance = null;
	}
	
	void Awake() {
		// The last controller to wake becomes the shared instance; the idle timer in Update
		// animates each controller's own role.
		_instance = this;
		animator = GetComponent<Animator>();
		audiosource = GetComponent<AudioSource>();
		// Starting below zero delays the first idle animation: 10 + 15 = 25 seconds after waking.
		idleTime = -10f;
	}
	
	private Animator animator;

	private AudioSource audiosource;

	public WWW bundle_;

	public UISprite loading;

	private float loadingtime;

	public Dictionary<int, WWW> bundless_ = new Dictionary<int, WWW>();

	private float idleTime;

	private DownloadMng download;

	private string typetest;

	public bool Israndon = true;

	public List<int> ReBundleList = new List<int>();
	
	void Update() {
		// update animations
		if (Israndon) {
			idleTime += Time.deltaTime;

			if (idleTime > idleCooldown) {
				idleTime = 0;
				
				// The check is against the shared Instance, but PlayAnimRand animates this
				// controller.
				if(Instance != null)
				{
					PlayAnimRand();
				}
			}
		}
		
		// Runs every frame while takephoto is set. Once the base layer reaches "Standby" it sets
		// staranim, which TakePhoto later consumes.
		if ((SceneBase.Instance is MainScene) && 
		    (SceneBase.Instance as MainScene).takephoto) { // 在场景中，触发拍照
				Debug.Log("takephoto::");
				if(animator.GetCurrentAnimatorStateInfo(0).IsName("Standby")) {
					(SceneBase.Instance as MainScene).staranim = true;
					(SceneBase.Instance as MainScene).preTakephoto();
				}
		
		}
	}
	
	
	void LateUpdate() {
		
	}
	
	public void PlaySpawnAnim(bool complete) {
		if (complete) {
			
			animator.SetBool("awake", true);
		} else {
			animator.SetBool("spawn", true);
		}
	}
	
	public void PlayDialogAnim() {
		
		//change override animation for different role
		int animNumber = UnityEngine.Random.Range(1, 5);
		// Range with int bounds excludes the upper bound, so "talk" gets 1 to 4.
		animator.SetInteger("talk", animNumber);
		
	}
	
	/// <summary>
	/// Resetting idleTime means an explicit show restarts the full 15-second countdown before the
	/// next random idle.
	/// </summary>
	public void PlayAnim(int show) {
		idleTime = 0;
		animator.SetInteger("show", show);
	}
	
	public void PlayAnimRand() {
		// Draws 1 to 5. PlayHug's value 6 is outside this range.
		int animNumber = UnityEngine.Random.Range(1, 6);
		
		PlayAnim(animNumber);
	}
	
	public void PlayFaceAnimRand() {
		// Draws 1 to 8 for the "face" parameter.
		int animNumber = UnityEngine.Random.Range(1, 9);
		
		PlayFaceAnim(animNumber);
	}
	
	public void PlayFaceAnim(int i) {
		
		animator.SetInteger("face", i);
	}
	
	public void PlayShy() {
		animator.SetInteger("face", 3);
	}
	
	/// <summary>
	/// Zeroes every int parameter and clears both bools, so a transition gated on a nonzero value
	/// or true flag is not taken again. It then plays the given clip at the global volume.
	/// </summary>
	private void OnAnimStart(AudioClip audio) {
		animator.SetInteger("face", 0);
		animator.SetInteger("pose", 0);
		animator.SetInteger("show", 0);
		animator.SetInteger("talk", 0);
		
		animator.SetBool("spawn", false);
		animator.SetBool("awake", false);
		
		audiosource.clip = audio;
		audiosource.volume = GlobalDefine.mAudioPower;
		audiosource.Play();
	}
	
	public void AddDownBundleList(List<int> list)
	{
		// Stores the caller's list itself rather than a copy, so the Remove calls in the load
		// callbacks also shrink that list.
		ReBundleList = list;
	}

	public string thisclickkey = string.Empty;
	/// <summary>
	/// 换装
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="resId">Res identifier.</param>
	/// <param name="partPos">Part position.</param>
	/// <param name="meshName">Mesh name.</param>
	public void LoadPart(string path, int resId, int partPos, string[] meshName, int[] parts,UISprite sp,int version) {

		// The sprite stays visible until the download callback hides it. This overload does not
		// touch ReBundleList, so it never sets isload to true.
		sp.enabled = true;

		SingletonObject<DownloadMng>.Instance.startload(path,version,(UnityEngine.Object obj,string error)=>{
			Debug.Log("下载完成");
			AvatarUtils.SetAvatar(gameObject, obj as GameObject, resId, partPos, meshName, parts);
			sp.enabled = false;
		});
		thisclickkey = path;
		isload = false;
		Debug.Log("isload:"+isload+"\n"+ReBundleList.Count);
	}

	public void UnLoadPart(int resId,int partPos)
	{
		AvatarUtils.SetAvatar(gameObject, null, 0, partPos, null);
	}

	public void LoadPart(string path, int resId, int partPos, string[] meshName, int[] parts, int version) {

		int jishu = 0;

		SingletonObject<DownloadMng>.Instance.startload(path,version,(UnityEngine.Object obj,string error)=>{
			Debug.Log("下载完成：：："+path);
			AvatarUtils.SetAvatar(gameObject, obj as GameObject, resId, partPos, meshName, parts);

			// Remove drops only the first entry equal to resId. If the same id appears twice in
			// the list, it needs two completed loads.
			ReBundleList.Remove(resId);
			if(ReBundleList.Count == 0)
			{
				isload = true;
				gameObject.SetActive(true);
				Debug.Log("unloadyes：："+path);
				mainPlay();
			}
			



		});
		isload = false;
		jishu = i;
		Debug.Log("isload:"+isload+"\n"+ReBundleList.Count);
	}

	public void LoadPartC(string path, int resId, int partPos, string[] meshName, int[] parts, int version) {
		
		int jishu = 0;
		SingletonObject<DownloadMng>.Instance.startload(path,version,(UnityEngine.Object obj,string error)=>{
			// Here the id is removed and isload is set before EquipAvatar. Activation and mainPlay
			// then follow the part that empties the list.
			ReBundleList.Remove(resId);


			if(ReBundleList.Count == 0)
			{
				isload = true;
			}
			Debug.Log("下载完成");
			AvatarUtils.EquipAvatar(gameObject, obj as GameObject, resId, partPos, meshName, parts);
			
			
			
			Debug.Log("unloadyes");
			
			if(isload)
			{
				gameObject.SetActive(true);
				mainPlay();
			}
			
		});
		isload = false;
		Debug.Log("isload:"+isload+"\n"+ReBundleList.Count);
		jishu = i;
	}

	public void LoadPartR(string path, int resId, int partPos, string[] meshName, int[] parts, int version) {
		Debug.Log(path);
		SingletonObject<DownloadMng>.Instance.startload(path,version,(UnityEngine.Object obj,string error)=>{
			Debug.Log("下载完成");
			AvatarUtils.SetAvatar(gameObject, obj as GameObject, resId, partPos, meshName, parts);


			
		});
		
	}

	public int i = -1;
	
	/// <summary>
	/// Dispatches on the concrete type of the current scene. Scene types not listed get no call.
	/// </summary>
	public void mainPlay()
	{
		if(SceneBase.Instance is MainScene)
		{
			(SceneBase.Instance as MainScene).HideJianying();
		}
		else if(SceneBase.Instance is FriendScene)
		{
			(SceneBase.Instance as FriendScene).PlayTweenMain(true);
			(SceneBase.Instance as FriendScene).HideJianying();
		}
		else if(SceneBase.Instance is DialogScene)
		{
			// A DialogScene shows two roles. The object named "LeftRole" passes false and any
			// other name passes true.
			if(this.gameObject.name == "LeftRole")
				(SceneBase.Instance as DialogScene).HideJianying(false);
			else
				(SceneBase.Instance as DialogScene).HideJianying(true);
		}
		else if(SceneBase.Instance is ARScene)
		{
			(SceneBase.Instance as ARScene).OnModelLoaded();
		}
		else if(SceneBase.Instance is RoomScene)
		{
			(SceneBase.Instance as RoomScene).HideJianying();
		}
	}
	/// <summary>
	/// 创建裸体
	/// </summary>
	public void createNakedBody(int sex) {
    	string loadPath = string.Empty;
		
		// load base body.
		if (sex == 1) {
			// A sex of 1 selects the Girl folder, and any other value selects Boy.
			loadPath = "Res/Model/Girl/";
		} else {
			loadPath = "Res/Model/Boy/";
		}
		
		
		Shader pq_skin_shader = Shader.Find("PQ/PQ_Skin");
		for (int i = 0; i < GSnakedBodyPart.Length; i++) {
			GameObject go = Resources.Load(loadPath + GSnakedBodyPart[i]) as GameObject;
			GameObject obj = new GameObject(GSnakedBodyPart[i]);
			obj.transform.parent = transform;
			
			SkinnedMeshRenderer renderer = obj.AddComponent<SkinnedMeshRenderer>();
			
			// Parts whose prefab has no SkinnedMeshRenderer end up as an empty renderer with no
			// mesh.
			SkinnedMeshRenderer gorenderer = go.GetComponent<SkinnedMeshRenderer>();
			
			if (null != gorenderer) {
				renderer.sharedMesh = gorenderer.sharedMesh;
				
				renderer.sharedMaterials = gorenderer.sharedMaterials;
				
				// sharedMaterial is the asset material itself, so this shader and brightness
				// change applies to every renderer that uses it.
				renderer.sharedMaterial.shader = pq_skin_shader;
				// 20 - 20 evaluates to 0.
				renderer.sharedMaterial.SetFloat("_Brightness", 20-20);
				renderer.updateWhenOffscreen = true;
				
				Transform[] bones = new Transform[gorenderer.bones.Length];
				for (int j = 0; j < gorenderer.bones.Length; j++) {
					// Rebinds each bone by name to the matching transform under this role's own
					// skeleton. The prefab's bone objects are not used.
					bones[j] = AvatarUtils.GetPart(gameObject.transform, gorenderer.bones[j].name);
				}
				
				renderer.bones = bones;
			}
		}
    }
	
	public void TakePhoto() {
		// Consumes the staranim flag that Update set, freezes the Animator, and runs the scene's
		// coroutine on this component.
		if ((SceneBase.Instance is MainScene) && (SceneBase.Instance as MainScene).staranim) { // 在场景中，触发拍照
			(SceneBase.Instance as MainScene).staranim = false;
			animator.speed = 0;
			StartCoroutine((SceneBase.Instance as MainScene).TakeaPhoto());
		}
	}
	
	public void PlayPoseAnim()
	{
		int animNumber = UnityEngine.Random.Range(1, 6);
		animator.SetInteger("pose",animNumber );
		
	}
	
	public void PlayARposeanim(int poseid)
	{
		animator.SetInteger("pose",poseid );
		// Jumps straight into the state, e.g. poseid 2 plays "Pose02", at normalized time 3
		// instead of from its start.
		animator.Play("Pose0"+poseid,0,3);
	}
	
	public void PlayPhotoAnim()
	{
		
		int animNumber = UnityEngine.Random.Range(1, 4);
		
		// Draws 1 to 3 and picks a body, dialog or face animation with equal chance.
		switch(animNumber)
		{
			case 1:
			{
				PlayAnimRand();
			}
			break;
			case 2:
			{
				PlayDialogAnim();
			}
			break;
			case 3:
			{
				PlayFaceAnimRand();
			}
			break;
		}
		
	}
	
	public void PlayHug() {
		// Unlike PlayAnim, this leaves idleTime running.
		animator.SetInteger("show", 6);
	}
}
