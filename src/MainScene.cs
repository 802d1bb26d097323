/*
 * Builds and dresses a 3D avatar from outfit JSON, then turns its worn parts back into outfit JSON
 * for saving with a screenshot. Start loads the UI panels and the saved background, and the first
 * Update shows the main panel. CreatePlayer routes the first request to the LoadBody coroutine,
 * which instantiates a body from an asset bundle chosen by roleSex and loads each listed part, and
 * routes later requests to ReLoadBody, which clears part slots and loads the new ones. Both record
 * loaded resource ids in Rlist. Check rebuilds outfit JSON from AvatarUtils.equips into Nowlist
 * and sets ischange when its ids differ from Rlist, which drives RoleCreat and TakeaPhoto.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;
using LantaVio;
using LantaVio.Core;
using LantaVio.Table;
using LantaVio.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System;

public class MainScene : SceneBase {

    /// <summary>
    /// The instantiated avatar, null until LoadBody builds it; ResBody, PlayTweenfig, preTakephoto,
    /// ReLoadBody and AddBundleList dereference it directly, so they need a body to exist first.
    /// </summary>
    public GameObject mBody;
    /// <summary>
    /// Set to 1 or 0 from roleSex in LoadBody; it picks the default hair when the request carries
    /// none.
    /// </summary>
    public int sex;
    private bool bInited = false;
    private MeshRenderer plane;
    private MeshRenderer jianyingmesh;
    /// <summary>
    /// Index into bg00, kept in 0..4 and persisted under the "bg" PlayerPrefs key by
    /// ChangeBackground.
    /// </summary>
    private int bg;

    /// <summary>
    /// Filled in Start with the materials "bg_00" to "bg_04"; any stored index must stay below 5.
    /// </summary>
    private Material[] bg00 = new Material[5];

    public bool staranim;

    /// <summary>
    /// Publishing the instance in Awake makes it available before any Start method in the scene
    /// runs.
    /// </summary>
    void Awake() {
        _instance = this;
    }

    void OnEnable() {
        // Each enable swaps in a fresh zeroed array of the same length, dropping part values from
        // an earlier activation.
        AvatarUtils.parts = new int[AvatarUtils.parts.Length];
    }

    void Start() {

        // The UI controller is initialised before any panel is loaded; all three panels then start
        // hidden, and the main panel is shown on the first Update through AddSpin.
        Singleton<UIControl>.Instance.Init();
        Singleton<UIControl>.Instance.LoadPanel("MainPanel", "MainPanel");
        Singleton<UIControl>.Instance.LoadPanel("FigurePanel", "FigurePanel");
        Singleton<UIControl>.Instance.LoadPanel("PicturePanel", "PicturePanel");
        Singleton<UIControl>.Instance.HideAllPanel(true);


        plane = GameObject.Find("Plane").GetComponent<MeshRenderer>();
        for (int i = 0; i < 5; i++) {
            bg00[i] = Resources.Load<Material>("bg_0" + i);
        }
        // PlayerPrefs.GetInt returns 0 for a missing key, so a first launch shows "bg_00".
        bg = PlayerPrefs.GetInt("bg");
        plane.material = bg00[bg];

        // Found by object name and kept disabled until LoadBody starts; its material is later
        // chosen by sex.
        jianyingmesh = GameObject.Find("jianying").GetComponent<MeshRenderer>();
        jianyingmesh.enabled = false;

        // Announces through MessageMng that the scene is loaded; the payload is sent as the
        // literal string shown.
        SingletonObject<MessageMng>.Instance.SendMessage("OnLoadedEnd",
            "{\"sceneId:\": 4}");
    }

    void Update() {
        // The flag makes AddSpin run once, on the first frame after Start, instead of inside
        // Start.
        if (!bInited) {
            bInited = true;
            AddSpin();
        }
    }


    /// <summary>
    /// Every yield in this coroutine is a yield break, so the whole load finishes synchronously
    /// during StartCoroutine. It clears the records, builds the body when roleSex is present,
    /// registers the requested ids through AddBundleList, then loads hair, glove, shoe, clothes,
    /// trousers and ornaments in that order, adding each loaded id to Rlist.
    /// </summary>
    IEnumerator LoadBody(JObject obj) {

        // Rlist and equips are emptied so that after this load they describe only the parts
        // requested now.
        Rlist.Clear();
        AvatarUtils.equips.Clear();

        jianyingmesh.enabled = true; 
        Res bodyRes = null;
        string bodyAssetBundle = "girl";
        // roleSex is compared as text, so JSON 1 and "1" both match. Any value other than "1" or
        // "0" still loads the "girl" bundle but leaves sex and the shadow material as they were.
        if (obj.Property("roleSex") != null) {
            Debug.Log("yes");
            if (obj["roleSex"].ToString() == "1") {
                bodyRes = Singleton<TablePool>.Instance.GetDataByKey<Res>(1000010000);
                sex = 1;
                jianyingmesh.material = Resources.Load<Material>("jianying0");
                bodyAssetBundle = "girl";
            } else if (obj["roleSex"].ToString() == "0") {
                bodyRes = Singleton<TablePool>.Instance.GetDataByKey<Res>(2000020000);
                sex = 0;
                jianyingmesh.material = Resources.Load<Material>("jianying1");
                bodyAssetBundle = "boy";
            }


            // The bundle file name doubles as the prefab asset name, e.g. ".../boy" must contain
            // an asset named "boy".
            string path = Application.persistentDataPath + "/" + bodyAssetBundle;
            AssetBundle assetbundle = AssetBundle.LoadFromFile(path);
            GameObject panelPrefab = assetbundle.LoadAsset(bodyAssetBundle) as GameObject;

            this.mBody = GameObject.Instantiate(panelPrefab);
            // The body is left inactive right after instantiation.
            mBody.gameObject.SetActive(false);

            RoleController characterRoleController = this.mBody.AddComponent<RoleController>();

            mBody.transform.position = Vector3.zero;
            mBody.transform.localEulerAngles = Vector3.up * 3.71f;
            characterRoleController.Israndon = false;

            // Unload(false) releases the bundle but keeps the instantiated body and the assets it
            // already uses, so mBody stays valid.
            assetbundle.Unload(false);

            SkinnedMeshRenderer[] meshes = mBody.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer mesh in meshes) {
                // Setting the shader on sharedMaterial changes the material asset itself, so every
                // renderer sharing that material gets the skin shader.
                mesh.sharedMaterial.shader = Shader.Find("PQ/PQ_Skin");
            }

            PanelBase panel = Singleton<UIControl>.Instance.GetPanel("MainPanel");
            // Both SpinWithMouse components on the main panel are aimed at the new body so
            // dragging either one rotates it.
            SpinWithMouse spin = panel.transform.Find("GameObject").GetComponent<SpinWithMouse>();
            SpinWithMouse spinhead = panel.transform.Find("ShyBtn").GetComponent<SpinWithMouse>();
            spin.target = this.mBody.transform;
            spinhead.target = this.mBody.transform;
        }
        // Without roleSex no body is built on a first call, so there is nothing to dress.
        if (null == mBody) {
            yield break;
        }
        AddBundleList(obj);
        int resId = 0;
       
        if (obj.Property("hair") != null) {
            // Hair "-1", "0" or null selects the default hair for the current sex (90 when sex is
            // 1, otherwise 134), and that default is not added to Rlist. A non-numeric hair value
            // passes this test but fails TryParse, so no hair loads at all.
            if (obj["hair"].ToString() != "-1" && obj["hair"] != null && obj["hair"].ToString() != "0") {
                if (int.TryParse(obj["hair"].ToString(), out resId) && resId > 0) {
                    var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                    mBody.GetComponent<RoleController>().LoadPart(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                    Rlist.Add(resId);
                }
            } else {
                if (sex == 1) {
                    Res res = Singleton<TablePool>.Instance.GetDataByKey<Res>(90);
                    mBody.GetComponent<RoleController>().LoadPart(res.path, 90, res.partType, res.meshName, res.parts, res.version);
                } else {
                    Res res = Singleton<TablePool>.Instance.GetDataByKey<Res>(134);
                    mBody.GetComponent<RoleController>().LoadPart(res.path, 134, res.partType, res.meshName, res.parts, res.version);
                }
            }
        }
        if (obj.Property("glove") != null) {
            // Glove, shoe, clothes and trousers have no default: "-1" and "0" both fail the resId
            // > 0 test and skip the slot. TryParse writes 0 into resId when it fails, so nothing
            // from a previous field carries over.
            if (obj["glove"].ToString() != "-1" && obj["glove"] != null && int.TryParse(obj["glove"].ToString(), out resId) && resId > 0) {
                var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                mBody.GetComponent<RoleController>().LoadPart(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                Rlist.Add(resId);
            }
        }
        if (obj.Property("shoe") != null) {

            if (obj["shoe"].ToString() != "-1" && obj["shoe"] != null && int.TryParse(obj["shoe"].ToString(), out resId) && resId > 0) {
                var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                mBody.GetComponent<RoleController>().LoadPart(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                Rlist.Add(resId);
            }
        }
        if (obj.Property("clothes") != null) {

            if (obj["clothes"].ToString() != "-1" && obj["clothes"] != null && int.TryParse(obj["clothes"].ToString(), out resId) && resId > 0) {
                var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                mBody.GetComponent<RoleController>().LoadPart(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                Rlist.Add(resId);
            }
        }
        if (obj.Property("trousers") != null) {

            if (obj["trousers"].ToString() != "-1" && obj["trousers"] != null && int.TryParse(obj["trousers"].ToString(), out resId) && resId > 0) {
                var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                mBody.GetComponent<RoleController>().LoadPart(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                Rlist.Add(resId);
            }
        }
        if (obj.Property("ornament") != null) {
            // The ornament value is a string holding a JSON array of objects keyed "201" to "211",
            // the shape Check produces. For example [{"201":"57"},{"202":"-1"}] loads only id 57.
            if (obj["ornament"].ToString() != "-1" && obj["ornament"] != null && obj["ornament"].ToString() != "0" && obj["ornament"].ToString() != string.Empty) {
                JObject jornament = new JObject();
                JArray jornament_ = new JArray();
                // JArray.Parse throws if the text is not a JSON array.
                jornament_ = JArray.Parse(obj["ornament"].ToString());

                for (int j = 0; j < jornament_.Count; j++) {
                    jornament = jornament_[j] as JObject;
                    // Every element is checked for all eleven keys, so one element may carry
                    // several ornament slots.
                    for (int i = 201; i < 212; i++) {
                        if (jornament.Property(i.ToString()) != null) {
                            if (jornament[i.ToString()].ToString() != "-1" && jornament[i.ToString()].ToString() != "0" && jornament[i.ToString()].ToString() != string.Empty && int.TryParse(jornament[i.ToString()].ToString(), out resId) && resId > 0) {
                                var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                                mBody.GetComponent<RoleController>().LoadPart(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                                Rlist.Add(resId);
                            }
                        }
                    }
                }
            }
        }
        // loadmodel becomes true only when a body was built; if the figure panel is open it is
        // refreshed to show the new model.
        loadmodel = true;
        if (Singleton<UIControl>.Instance.GetPanel("FigurePanel").gameObject.activeSelf) {
            Singleton<UIControl>.Instance.GetPanel<FigurePanel>("FigurePanel").Showfigure();
        }

        Debug.Log("LOADBODY:" + obj);
        yield break;
    }

    void AddSpin() {

        var panel = Singleton<UIControl>.Instance.GetPanel("MainPanel");
        panel.Show();
    }

    int bundleCnt = 0;

    /// <summary>
    /// Set by LoadBody after the first successful dress-up; nothing in this class resets it.
    /// </summary>
    public bool loadmodel = false;

    /* 工具包中使用，每次调用展示一个换装模型，
	 * 此方法可以持续回调，
	 * 比如第一次穿衣服a，调用此方法；
	 * 第二次穿衣服b，再次调用此方法
	 * 穿衣服其他衣服，
	 *  
	 *  其中obj 是长须模型，可以重复调用；
	 *  包括换掉上一次衣服
	 */

    public void CreatePlayer(JObject obj) {
        // No live RoleController instance means a first load, handled by LoadBody. Otherwise, with
        // a body present, the outfit is replaced in place by ReLoadBody. If an instance exists
        // while mBody is null, the call does nothing.
        if (RoleController.Instance == null || RoleController.Instance.gameObject == null) {
            if (!startdownload) {
                StartCoroutine(LoadBody(obj));
                return;
            }
        }
        if (mBody != null) {
            ReLoadBody(obj);
        }
    }

    /// <summary>
    /// The first call only adds and configures the camera tween (z from 4.4 to 4 over 0.3 s)
    /// without playing it; later calls play it forward or back. PlayTweenMain uses the same
    /// component type, so whichever method created it sets the endpoints used by both until it is
    /// destroyed.
    /// </summary>
    public void PlayTween(bool forward) {
        TweenPosition tweenPs = Camera.main.gameObject.GetComponent<TweenPosition>();
        if (tweenPs == null) {
            tweenPs = Camera.main.gameObject.AddComponent<TweenPosition>();
            tweenPs.from = new Vector3(0, 1, 4.4f);
            tweenPs.to = new Vector3(0, 1, 4);
            tweenPs.duration = 0.3f;
        } else {
            if (forward) {
                tweenPs.PlayForward();
            } else {
                tweenPs.PlayReverse();
            }
        }
    }

    public void PlayTweenMain(bool forward) {
        TweenPosition tweenPs = Camera.main.gameObject.GetComponent<TweenPosition>();
        if (tweenPs == null) {
            tweenPs = Camera.main.gameObject.AddComponent<TweenPosition>();
            tweenPs.from = new Vector3(0, 1, 5);
            tweenPs.to = new Vector3(0, 1, 4.4f);
            tweenPs.duration = 0.3f;
        } else {
            if (forward) {
                tweenPs.PlayForward();
            } else {
                tweenPs.PlayReverse();
            }
        }
        // The component is destroyed after 1 s, so the next call to either tween method creates it
        // again with its own endpoints.
        Destroy(tweenPs, 1.0f);
    }
    public void ChangeBackground() {
        // Random.Range with int arguments excludes the upper bound, giving 0..4 to match bg00; the
        // same background can come up twice in a row.
        bg = UnityEngine.Random.Range(0, 5);
        plane.material = bg00[bg];
        PlayerPrefs.SetInt("bg", bg);
    }



    /* 工具包中使用
	 * 恢复到初始状态
	 */
    public void ResBody() {

        // Restores the pose LoadBody set, and swaps from the figure panel back to the main panel
        // only when the figure panel is showing.
        mBody.transform.position = Vector3.zero;
        mBody.transform.localEulerAngles = Vector3.up * 3.71f;

        if (Singleton<UIControl>.Instance.GetPanel("FigurePanel").gameObject.activeSelf) {
            Singleton<UIControl>.Instance.GetPanel("FigurePanel").Hide(true);
            Singleton<UIControl>.Instance.GetPanel("MainPanel").Show(true);
        }
    }

    /* 工具包中使用，用于控制编辑人物动作调用
	 * 
	 */
    public void PlayTweenfig(bool forward) {
        // Only the position tween's presence is checked, so the two tweens are assumed to be
        // created together. The first call configures a shift of 0.45 to the left and a 20.07
        // degree yaw over 0.1 s without playing; later calls play both forward, or both back in
        // the opposite order.
        var test = mBody.GetComponent<TweenPosition>();
        var test2 = mBody.GetComponent<TweenRotation>();
        if (test == null) {
            test = mBody.AddComponent<TweenPosition>();
            test.from = Vector3.left * 0;
            test.to = Vector3.left * 0.45f;
            test.duration = 0.1f;


            test2 = mBody.AddComponent<TweenRotation>();
            test2.from = Vector3.up * 0;
            test2.to = Vector3.up * 20.07f;
            test2.duration = 0.1f;
        } else {
            if (forward) {
                test.PlayForward();
                test2.PlayForward();
            } else {
                test2.PlayReverse();
                test.PlayReverse();
            }
        }
    }
    [HideInInspector]
    public bool ischange = false;
    /// <summary>
    /// Latest outfit JSON built by Check; TakeaPhoto adds imageUrl to it and sends it as the save
    /// request.
    /// </summary>
    JObject Nowlist = new JObject();
    /// <summary>
    /// Resource ids loaded by the last LoadBody or ReLoadBody, compared against the worn parts in
    /// Check.
    /// </summary>
    List<int> Rlist = new List<int>();
    //失焦时处理
    public void Check() {
        // Starts from a template where every slot and all eleven ornament keys are "-1", so unworn
        // slots serialise as -1.
        ischange = false;
        JObject obj = new JObject();
        Dictionary<string, string> jor = new Dictionary<string, string>();
        List<int> list = new List<int>();

        obj["hair"] = -1;
        obj["ornament"] = -1;
        obj["shoe"] = -1;
        obj["clothes"] = -1;
        obj["trousers"] = -1;
        obj["glove"] = -1;
        for (int j = 201; j < 212; j++) {
            jor.Add(j.ToString(), "-1");
        }

        // Each equip is sorted into a slot by partType. Ids missing from the table and unlisted
        // part types are skipped. When two equips map to one slot, e.g. part types 15 and 32 both
        // to clothes, obj keeps the later id but list gets both.
        foreach (var pair in AvatarUtils.equips) {

            var info = pair.Value;
            var resId = info.resId;
            Debug.Log("ID:" + resId);
            var resObj = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
            if (resObj != null) {
                Debug.Log("table:" + resObj.partType);
            }
            if (resObj == null) {
                continue;
            }

            switch (resObj.partType) {
                case 14://头发#define   HAIR_PART_INDEX     14	 
                    obj["hair"] = resId;
                    list.Add(resId);
                    Debug.Log("CheckRoleCreated hair: " + resId);
                    break;
                case 18://手套#define   GLOVE_PART_INDEX    18  
                case 35://腿
                    obj["glove"] = resId;
                    list.Add(resId);
                    Debug.Log("CheckRoleCreated glove: " + resId);
                    break;
                case 19://鞋#define   SHOE_PART_INDEX     19 
                case 34://脚
                    obj["shoe"] = resId;
                    list.Add(resId);
                    Debug.Log("CheckRoleCreated shoe: " + resId);
                    break;
                case 15://上衣		#define   BODY_PART_INDEX     15 
                case 16://#define  CLOTHES_PART_INDEX  16 	 
                case 32:
                case 33:
                case 37:
                case 38:
                case 39:
                    obj["clothes"] = resId;
                    list.Add(resId);
                    Debug.Log("CheckRoleCreated clothes: " + resId);
                    break;
                case 17://裤子	#define   TROUSERS_PART_INDEX 17 
                case 36://裤
                    obj["trousers"] = resId;
                    list.Add(resId);
                    Debug.Log("CheckRoleCreated action: " + resId);
                    break;
                case 21://#define   SHOULDER_PART_INDEX  21	
                    jor["201"] = resId.ToString();
                    list.Add(resId);
                    break;
                case 22://#define   CHEST_PART_INDEX     22 	
                    jor["202"] = resId.ToString();
                    list.Add(resId);
                    break;
                case 23://#define   BELT_PART_INDEX      23 			
                    jor["203"] = resId.ToString();
                    list.Add(resId);
                    break;
                case 24://#define   KNEE_PART_INDEX      24 		
                    jor["204"] = resId.ToString();
                    list.Add(resId);
                    break;
                case 25://#define   BACK_PART_INDEX      25 	
                    jor["205"] = resId.ToString();
                    list.Add(resId);
                    break;
                case 26://#define   SASH_PART_INDEX      26		
                    jor["206"] = resId.ToString();
                    list.Add(resId);
                    break;
                case 27://#define   COLLAR_PART_INDEX    27		
                    jor["207"] = resId.ToString();
                    list.Add(resId);
                    break;
                case 28://#define   HAT_PART_INDEX       28 		
                    jor["208"] = resId.ToString();
                    list.Add(resId);
                    break;
                case 29://#define   GLASSES_PART_INDEX   29 	
                    jor["209"] = resId.ToString();
                    list.Add(resId);
                    break;
                case 30://#define   EAR_PART_INDEX       30  		
                    jor["210"] = resId.ToString();
                    list.Add(resId);
                    break;
                case 31://#define   MOUSTACHE_PART_INDEX 31 		
                    jor["211"] = resId.ToString();
                    list.Add(resId);
                    break;
                default:
                    break;
            }
        }
        // The ornament array is stored as a string, one single-key object per key from "201" to
        // "211", which is the form LoadBody and ReLoadBody parse back.
        JArray ornament = new JArray();
        for (int j = 201; j < 212; j++) {
            JObject jorn = new JObject();
            jorn[j.ToString()] = jor[j.ToString()];
            ornament.Add(jorn);
        }
        obj["ornament"] = ornament.ToString();
        Nowlist = obj;
        Debug.Log("CheckRoleCreated ornament: " + obj.ToString());

        for (int i = 0; i < list.Count; i++) {
            Debug.Log("Nlist:" + list[i].ToString());
        }

        

        for (int i = 0; i < Rlist.Count; i++) {
            Debug.Log("Rlist:" + Rlist[i].ToString());
        }

        // A change needs different counts, or an id in list that Rlist lacks. The match ignores
        // order and does not count repeats: list [5,5] against Rlist [5,7] has equal counts and
        // every id found, so ischange stays false. Two empty lists also mean no change.
        if (list.Count == Rlist.Count) {

            for (int i = 0; i < list.Count; i++) {
                //遍历 list1 跟 list2 逐一比较，当发现有不同的值，breakout，并执行一次返回1 否则返回 2
                for (int j = 0; j < Rlist.Count; j++) {
                    //如果找到，跳出继续查找下一个
                    if (list[i] == Rlist[j]) {
                        break;
                    }
                    //如果最后一个也没有找到，标记不是，跳出
                    if (j == Rlist.Count - 1) {
                        ischange = true;
                        break;
                    }
                }
                if (ischange) {
                    break;
                }
                ischange = false;
            }
        } else {
            ischange = true;
        }

    }

    public bool takephoto = false;

    //拍照生成衣服
    public void RoleCreat() {
        // takephoto is raised only when the last Check saw a change; the figure panel is hidden
        // either way.
        if (ischange) {
            takephoto = true;
        }
        //如果当前显示的是编辑页面，隐藏编辑页面
        if (Singleton<UIControl>.Instance.GetPanel("FigurePanel") != null) {
            Singleton<UIControl>.Instance.GetPanel("FigurePanel").Hide(true);
        }
    }

    /// <summary>
    /// Shows the picture panel and starts the body's pose animation.
    /// </summary>
    public void preTakephoto() {
        Singleton<UIControl>.Instance.GetPanel("PicturePanel").Show();
        mBody.GetComponent<RoleController>().PlayPoseAnim();
    }

    /// <summary>
    /// Clears takephoto, plays the shutter, waits 1 s, captures, waits 0.5 s, records the image
    /// name in Nowlist, sends the save request, then after another 0.5 s plays the share tween.
    /// Nowlist is whatever Check built last, or an empty object plus imageUrl if Check never ran.
    /// </summary>
    public IEnumerator TakeaPhoto() {
        takephoto = false;
        Singleton<UIControl>.Instance.GetPanel<PicturePanel>("PicturePanel").tweenAlphShutter();
        string fileDirectory = BundleManager.DataPath + "CaptureScreenshot/";
        if (!Directory.Exists(fileDirectory))
            Directory.CreateDirectory(fileDirectory);
        // The fixed file name means each capture replaces the previous image.
        string fileName = "CaptureScreenshot/" + "_image_.png";
        yield return new WaitForSeconds(1f);
        // CaptureScreenshot writes the file after the current frame renders rather than during the
        // call.
        Application.CaptureScreenshot(fileName);
        yield return new WaitForSeconds(0.5f);
        Nowlist["imageUrl"] = fileName;
        Singleton<UIControl>.Instance.GetPanel("PicturePanel").Show();

        Debug.Log("Nowlist:" + Nowlist);
        SingletonObject<MessageMng>.Instance.SendMessage("ReqSavePlayerModel", Nowlist.ToString());
        yield return new WaitForSeconds(0.5f);
        Singleton<UIControl>.Instance.GetPanel<PicturePanel>("PicturePanel").tweenAlphShare();
    }

    /// <summary>
    /// Unlike LoadBody, this clears part slots 14 to 35 first, uses LoadPartR, gives no default
    /// hair for "-1" or "0", leaves AvatarUtils.equips and the bundle list untouched, and stores
    /// the request in RoleDataMng.Firstlist.
    /// </summary>
    private void ReLoadBody(JObject obj) {

        Rlist.Clear();
        // SetAvatar with a null source is called for each index from 14 up to 35, so parts from
        // the previous outfit do not linger before the new ones load.
        for (int i = 14; i < 36; i++) {
            AvatarUtils.SetAvatar(mBody, null, 0, i);
        }
        int resId = 0;
        
        if (obj.Property("hair") != null ) {
            if (obj["hair"].ToString() != "-1" && obj["hair"] != null && obj["hair"].ToString() != "0" && int.TryParse(obj["hair"].ToString(), out resId) && resId > 0) {
                var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                mBody.GetComponent<RoleController>().LoadPartR(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                Rlist.Add(resId);
            }
        }
        if (obj.Property("glove") != null) {
            if (obj["glove"].ToString() != "-1" && obj["glove"] != null && obj["glove"].ToString() != "0" && int.TryParse(obj["glove"].ToString(), out resId) && resId > 0) {
                var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                mBody.GetComponent<RoleController>().LoadPartR(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                Rlist.Add(resId);
            }
        }
        if (obj.Property("shoe") != null) {

            if (obj["shoe"].ToString() != "-1" && obj["shoe"] != null && obj["shoe"].ToString() != "0" && int.TryParse(obj["shoe"].ToString(), out resId) && resId > 0) {
                var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                mBody.GetComponent<RoleController>().LoadPartR(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                Rlist.Add(resId);
            }
        }
        if (obj.Property("clothes") != null) {

            if (obj["clothes"].ToString() != "-1" && obj["clothes"] != null && obj["clothes"].ToString() != "0" && int.TryParse(obj["clothes"].ToString(), out resId) && resId > 0) {
                var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                mBody.GetComponent<RoleController>().LoadPartR(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                Rlist.Add(resId);
            }
        }
        if (obj.Property("trousers") != null) {

            if (obj["trousers"].ToString() != "-1" && obj["trousers"] != null && obj["trousers"].ToString() != "0" && int.TryParse(obj["trousers"].ToString(), out resId) && resId > 0) {
                var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                mBody.GetComponent<RoleController>().LoadPartR(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                Rlist.Add(resId);
            }
        }
        if (obj.Property("ornament") != null) {
            if (obj["ornament"].ToString() != "-1" && obj["ornament"] != null && obj["ornament"].ToString() != "0" && obj["ornament"].ToString() != string.Empty) {
                JObject jornament = new JObject();
                JArray jornament_ = new JArray();
                jornament_ = JArray.Parse(obj["ornament"].ToString());
                for (int j = 0; j < jornament_.Count; j++) {
                    jornament = jornament_[j] as JObject;
                    for (int i = 201; i < 212; i++) {
                        if (jornament.Property(i.ToString()) != null) {
                            if (jornament[i.ToString()].ToString() != "-1" && jornament[i.ToString()].ToString() != "0" && jornament[i.ToString()].ToString() != string.Empty && int.TryParse(jornament[i.ToString()].ToString(), out resId) && resId > 0) {
                                var res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                                mBody.GetComponent<RoleController>().LoadPartR(res.path, resId, res.partType, res.meshName, res.parts, res.version);
                                Rlist.Add(resId);
                            }
                        }
                    }
                }
            }
        }

        // Stores the request JObject itself in RoleDataMng.Firstlist.
        SingletonObject<RoleDataMng>.Instance.Firstlist = obj;

        Debug.Log("RELOADBODY:" + obj);

    }
    /// <summary>
    /// Name passed to the most recent FriendBubble call.
    /// </summary>
    public string noweasemobusername;

    private bool startdownload = false;
    /// <summary>
    /// 好友气泡回显信息
    /// </summary>
    /// <param name="msg">消息类容</param>     
    /// <param name="icon">头像的路径</param>     
    /// <param name="name">昵称</param>    
    /// <param name="sex">性别 0 男 1女</param>   
    public void FriendBubble(string msg, string icon, string name, string sex) {
        // Runs the icon load as a coroutine so the panel updates once the texture is ready.
        StartCoroutine(DownloadIcon(msg, icon, name, sex));
    }


    IEnumerator DownloadIcon(string msg, string icon, string name, string sex) {


        Texture headTex = null;

        // An empty icon, or a failed request, falls back to a bundled default picture: sex "0"
        // picks the male one and any other value, null included, the female one.
        if (!string.IsNullOrEmpty(icon)) {
            string filePath = string.Empty;
            filePath = "file:///" + icon;
            Debug.Log(" Application.persistentDataPath::" + Application.persistentDataPath.ToString());
            Debug.Log(" filePath::" + filePath.ToString());
            WWW www = new WWW(icon);
            Debug.Log("DOWNLOAD");
            yield return www;
            if (string.IsNullOrEmpty(www.error)) {
                headTex = www.texture;
            } else {

                if (sex == "0") {
                    headTex = Resources.Load("default_male@2x") as Texture;
                    LogManager.Log(www.error);
                } else {
                    headTex = Resources.Load("default_female@2x") as Texture;
                    LogManager.Log(www.error);
                }
            }
        } else {//头像不存在直接设默认的，不需要下载啦
            if (sex == "0") {
                headTex = Resources.Load("default_male@2x") as Texture;
            } else {
                headTex = Resources.Load("default_female@2x") as Texture;
            }
        }

        noweasemobusername = name;
        // The bubble is shown only if the main panel is found; the name is stored either way.
        MainPanel panel = Singleton<UIControl>.Instance.GetPanel< MainPanel>("MainPanel");
        if (panel != null) {
            panel.SetFriendbubbleLabel(msg, headTex);
        }
    }
    /// <summary>
    /// 隐藏箭影显示
    /// </summary>
    public void HideJianying() {
        // Disables the shadow mesh that LoadBody enabled.
        jianyingmesh.enabled = false;
    }

    /// <summary>
    /// 设置主相机绕染设置
    /// 进入3d声音录音部分时，开启去除相机渲染（如果黑屏就打开）
    /// 其他时间保持开启
    /// </summary>
    /// <param name="enabled"></param>
    public void SetGraphicsEnabled(int enabled) {
        // The camera is found by object name; 1 enables rendering and any other value disables it.
        Camera cam = GameObject.Find("Main Camera").GetComponent<Camera>();
        if (cam) {
            Debug.Log("SetGraphicsEnabled is:" + enabled);
            if (enabled == 1) {
                cam.enabled = true;
            } else {
                cam.enabled = false;
            }
        }
    }


    /// <summary>
    /// Goes back from the picture panel to the figure panel, hiding the picture panel only if it
    /// exists.
    /// </summary>
    public void ToTakeapictureBact() {
        if (Singleton<UIControl>.Instance.GetPanel("PicturePanel") != null) {
            Singleton<UIControl>.Instance.GetPanel("PicturePanel").Hide(true);
        }
        Singleton<UIControl>.Instance.GetPanel("FigurePanel").Show(true);
    }




    /// <summary>
    /// 存储对象的Bundle名 每次装载obj前添加
    /// </summary>
    /// <param name="obj"></param>
    public void AddBundleList(JObject obj) {

        // Uses the same filters as ReLoadBody, so "0" hair is skipped here even though LoadBody
        // would load a default for it. Ids are collected in the order hair, glove, shoe, clothes,
        // trousers, then ornaments.
        int resId = 0;

        List<int> list = new List<int>();

        if (obj.Property("hair") != null) {
            if (obj["hair"].ToString() != "-1" && obj["hair"] != null && obj["hair"].ToString() != "0" && int.TryParse(obj["hair"].ToString(), out resId) && resId > 0) {
                list.Add(resId);
            }
        }
        if (obj.Property("glove") != null) {
            if (obj["glove"].ToString() != "-1" && obj["glove"] != null && obj["glove"].ToString() != "0" && int.TryParse(obj["glove"].ToString(), out resId) && resId > 0) {
                list.Add(resId);
            }
        }
        if (obj.Property("shoe") != null) {

            if (obj["shoe"].ToString() != "-1" && obj["shoe"] != null && obj["shoe"].ToString() != "0" && int.TryParse(obj["shoe"].ToString(), out resId) && resId > 0) {
                list.Add(resId);
            }
        }
        if (obj.Property("clothes") != null) {

            if (obj["clothes"].ToString() != "-1" && obj["clothes"] != null && obj["clothes"].ToString() != "0" && int.TryParse(obj["clothes"].ToString(), out resId) && resId > 0) {
                list.Add(resId);
            }
        }
        if (obj.Property("trousers") != null) {

            if (obj["trousers"].ToString() != "-1" && obj["trousers"] != null && obj["trousers"].ToString() != "0" && int.TryParse(obj["trousers"].ToString(), out resId) && resId > 0) {
                list.Add(resId);
            }
        }
        if (obj.Property("ornament") != null) {
            if (obj["ornament"].ToString() != "-1" && obj["ornament"] != null && obj["ornament"].ToString() != "0" && obj["ornament"].ToString() != string.Empty) {
                JObject jornament = new JObject();
                JArray jornament_ = new JArray();
                jornament_ = JArray.Parse(obj["ornament"].ToString());
                for (int j = 0; j < jornament_.Count; j++) {
                    jornament = jornament_[j] as JObject;
                    for (int i = 201; i < 212; i++) {
                        if (jornament.Property(i.ToString()) != null) {
                            if (jornament[i.ToString()].ToString() != "-1" && jornament[i.ToString()].ToString() != "0" && jornament[i.ToString()].ToString() != string.Empty && int.TryParse(jornament[i.ToString()].ToString(), out resId) && resId > 0) {
                                list.Add(resId);
                            }
                        }
                    }
                }
            }
        }

        // LoadBody calls this before loading any part, and mBody must already have its
        // RoleController.
        mBody.GetComponent<RoleController>().AddDownBundleList(list);
    }
}
