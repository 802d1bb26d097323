/*
 * Runs the first-login flow: typed-out dialog lines on SelectPanel, the choice of a boy or girl
 * model, a lighting and background show while the model appears, and the save request for the
 * chosen look. Start finds the backgrounds and light and starts LoginControl. ChangeSexDialog,
 * SpawnPlayer, CheckRoleCreated and PlayerCreateSuccess are the public entry points after that.
 * SpawnPlayer starts LightScene and LoadRoleObject together, and LightScene waits for the
 * mPlayerObj that LoadRoleObject creates. The typing coroutines share the dialog buffer and the
 * public skipDialog and changeSex flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LantaVio;
using LantaVio.Core;
using LantaVio.Message;
using LantaVio.Table;

public class LoginScene : SceneBase
{


    void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("Start()!!!!!!!!!!!!");
        // BG01 and BG03 are looked up under the main camera, and BG02, Light and mask anywhere in
        // the scene. BG02 and BG03 start hidden so BG01 shows first.
        bg1Tex = Camera.main.transform.FindChild("BG01").gameObject;
        bg2Tex = GameObject.Find("BG02");
        bg3Tex = Camera.main.transform.FindChild("BG03").gameObject;
        light = GameObject.Find("Light").GetComponent<Light>();
        mask = GameObject.Find("mask");
        bg2Tex.SetActive(false);
        bg3Tex.SetActive(false);
        Singleton<UIControl>.Instance.LoadPanel("SelectPanel", "SelectPanel", null, 0, false);
        Singleton<UIControl>.Instance.LoadPanel("InitRolePanel", "InitRolePanel", null, 0, false);

        Singleton<UIControl>.Instance.HideAllPanel(true);
        Singleton<UIControl>.Instance.GetPanel("SelectPanel").Show(true);
        StartCoroutine(LoginControl());
    }

    /// <summary>
    /// 登陆系列控制
    /// </summary>
    IEnumerator LoginControl()
    {
        yield return new WaitForSeconds(5.0f);
        Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").ActiveDialog(true);
        Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").SetDialogName(dialogname);
        // Each pass appends the character at index dialog.Length and shows the partial text, every
        // 0.1 s. The end test follows the append, so a 3-character line shows 1, then 2
        // characters, and the full line is set after the loop. A skipDialog set meanwhile is seen
        // on the next pass and jumps straight to the full line.
        while (true)
        {
            dialog += mDialog1[dialog.Length];
            if (skipDialog || dialog.Length == mDialog1.Length)
            {
                break;
            }
            Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").SetDialogText(dialog);
            yield return new WaitForSeconds(0.1f);
        }
        Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").SetDialogText(mDialog1);
        yield return new WaitForSeconds(1.5f);

        // The buffer is emptied before each new line so that index dialog.Length starts at 0
        // again.
        dialog = string.Empty;
        skipDialog = false;
        while (true)
        {
            dialog += mDialog2[dialog.Length];
            if (skipDialog || dialog.Length == mDialog2.Length)
            {
                break;
            }
            Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").SetDialogText(dialog);
            yield return new WaitForSeconds(0.1f);
        }
        Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").SetDialogText(mDialog2);
        yield return new WaitForSeconds(2f);
        Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").ActiveDialog(false);
        yield return new WaitForSeconds(2f);
        Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").ActiveDialog(true);
        dialog = string.Empty;
        skipDialog = false;
        while (true)
        {
            dialog += mDialoggirl[dialog.Length];
            // The third line also stops early on changeSex, which SetDialogSex shares.
            if (skipDialog || dialog.Length == mDialoggirl.Length || changeSex)
            {
                break;
            }
            Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").SetDialogText(dialog);
            yield return new WaitForSeconds(0.1f);
        }
        Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").SetDialogText(mDialoggirl);
        // The skip flag is cleared before the second and third dialogs, so a skip ends only the
        // dialog it came in.
        Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").SetNextActive();
        // Flags and buffer are cleared after the last line so the next typing coroutine starts
        // from an empty buffer.
        changeSex = false;
        skipDialog = false;
        dialog = string.Empty;
    }

    /// <summary>
    /// Types a greeting after 1 s. Sex 0 picks mDialogboy and background 0, and any other value
    /// picks mDialoggirl and background 1. It shares the dialog buffer and both flags with
    /// LoginControl.
    /// </summary>
    IEnumerator SetDialogSex(int sex)
    {
        yield return new WaitForSeconds(1.0f);
        string mDialogBG = string.Empty;
        Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").ActiveDialog(true);
        if (sex == 0)
        {
            mDialogBG = mDialogboy;
            Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").ChangBGBackground(0);
        }
        else
        {
            mDialogBG = mDialoggirl;
            Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").ChangBGBackground(1);

        }
        // Only the buffer is cleared here, so a skipDialog set during the 1 s wait ends the typing
        // after the first character.
        dialog = string.Empty;
        while (true)
        {
            dialog += mDialogBG[dialog.Length];
            if (skipDialog || dialog.Length == mDialogBG.Length || changeSex)
            {
                break;
            }
            Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").SetDialogText(dialog);
            yield return new WaitForSeconds(0.1f);
        }
        Singleton<UIControl>.Instance.GetPanel<SelectPanel>("SelectPanel").SetDialogText(mDialogBG);
        changeSex = false;
        skipDialog = false;
        dialog = string.Empty;

    }

    public void SpawnPlayer(bool sex)
    {
        // LightScene starts first and yields while mPlayerObj is null. LoadRoleObject has no yield
        // before its closing yield break, so it runs to the end inside StartCoroutine, and the
        // player exists when LightScene resumes at the end of the frame.
        StartCoroutine(LightScene());
        StartCoroutine(LoadRoleObject(sex));
    }

    public void ChangeSexDialog(int sex)
    {
        StartCoroutine(SetDialogSex(sex));
    }

    public void PlayerCreateSuccess()
    {
        // mPlayerObj must already exist here. The main scene load begins 8 s later.
        mPlayerObj.GetComponent<RoleController>().PlaySpawnAnim(true);
        StartCoroutine(LoadMainScene());
    }

    IEnumerator LoadMainScene()
    {
        yield return new WaitForSeconds(8.0f);
        // The coroutine resumes only after the async level load completes, and only then destroys
        // the player and sweeps unreferenced assets.
        yield return Application.LoadLevelAsync("MainScene");
        Destroy(mPlayerObj);
        Resources.UnloadUnusedAssets();
    }

    IEnumerator ShowLoginPanel()
    {
        yield return new WaitForSeconds(2.0f);
        Singleton<UIControl>.Instance.GetPanel("LoginPanel").Show(true);
    }

    /// <summary>
    /// Intensity falls by 5 per second until it is at most 2, so from 8 the fade lasts about 1.2 s,
    /// then snaps to 1.27. After 2 s the spawn animation plays with true. 5 s later the light rises
    /// at 5 per second until it reaches at least 4, about 0.55 s from 1.27. Then BG02 gives way to
    /// BG03 and the 8-to-2 fade repeats.
    /// </summary>
    IEnumerator LightScene()
    {
        light.intensity = 8;
        // Polled every frame. LoadRoleObject leaves the model inactive, and it is switched on
        // below.
        while (null == mPlayerObj)
        {
            yield return new WaitForEndOfFrame();
        }
        bg1Tex.SetActive(false);
        bg2Tex.SetActive(true);
        light.intensity = 8f;
        mPlayerObj.SetActive(true);
        RoleController.Instance.PlaySpawnAnim(false);
        mPlayerObj.transform.position = Vector3.zero;
        mPlayerObj.transform.eulerAngles = Vector3.up * -175;
        Camera.main.transform.parent.GetComponent<Animation>().Play();
        while (light.intensity > 2f)
        {
            light.intensity -= Time.deltaTime * 5;
            yield return new WaitForEndOfFrame();
        }
        light.intensity = 1.27f;
        yield return new WaitForSeconds(2.0f);
        RoleController.Instance.PlaySpawnAnim(true);
        yield return new WaitForSeconds(5.0f);
        while (light.intensity < 4)
        {
            light.intensity += Time.deltaTime * 5;
            yield return new WaitForEndOfFrame();
        }
        // 5 and then 8 are set in the same frame, so the second fade starts from 8.
        light.intensity = 5;
        bg2Tex.SetActive(false);
        bg3Tex.SetActive(true);
        light.intensity = 8f;
        while (light.intensity > 2f)
        {
            light.intensity -= Time.deltaTime * 5;
            yield return new WaitForEndOfFrame();
        }
        light.intensity = 1.27f;
        yield return new WaitForSeconds(1f);
        // Removes the TweenRotation that PlayTween adds, before InitRolePanel is shown.
        Destroy(mPlayerObj.GetComponent<TweenRotation>());
        Singleton<UIControl>.Instance.GetPanel("InitRolePanel").Show(true);
    }

    /// <summary>
    /// Waits one frame at a time until mPlayerObj exists, then swaps LoginPanel for SelectPanel and
    /// plays the spawn animation with false.
    /// </summary>
    IEnumerator LoadSelectPanel()
    {
        while (true)
        {
            if (null == mPlayerObj)
            {
                yield return new WaitForEndOfFrame();
            }
            else break;
        }
        Singleton<UIControl>.Instance.GetPanel("LoginPanel").Hide(true);
        Singleton<UIControl>.Instance.GetPanel("SelectPanel").Show(true);
        mPlayerObj.GetComponent<RoleController>().PlaySpawnAnim(false);
    }
    /// <summary>
    /// Builds the chosen model synchronously. The bundle file named girl or boy under
    /// persistentDataPath is loaded, and its asset of the same name is instantiated. The model gets
    /// a RoleController and a default hair part, Res key 90 for the girl and 134 for the boy, and
    /// is left inactive for LightScene to reveal.
    /// </summary>
    IEnumerator LoadRoleObject(bool gril)
    {
        if (gril)
        {
            sex = 1;
            Res bodyRes = Singleton<TablePool>.Instance.GetDataByKey<Res>(1000010000);
            string assetName = AvatarUtils.GetAssetNameFromPath(bodyRes.path);
            string bodyAssetBundle = "girl";

            string path = Application.persistentDataPath + "/" + bodyAssetBundle;
            AssetBundle assetbundle = AssetBundle.LoadFromFile(path);
            GameObject panelPrefab = assetbundle.LoadAsset(bodyAssetBundle) as GameObject;
            mPlayerObj = GameObject.Instantiate(panelPrefab) as GameObject;

            var meshes = mPlayerObj.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var mesh in meshes)
            {
                // Setting the shader through sharedMaterial edits the material itself, so every
                // renderer using that material changes too.
                mesh.sharedMaterial.shader = Shader.Find("PQ/PQ_Skin"); ;
            }
            Animator animatorObj = mPlayerObj.GetComponent<Animator>();
            if (null == animatorObj)
            {
                Debug.Log("animatorObj is null!!!!!!!!!!!!");
            }
            if (null != animatorObj && null == animatorObj.runtimeAnimatorController)
            {
                Debug.Log("animatorObj.runtimeAnimatorController is null!!!!!!!!!!!!");
            }
            RoleController roleControllergirl = mPlayerObj.AddComponent<RoleController>();

            SkinnedMeshRenderer footSkin = roleControllergirl.transform.FindChild("foot").GetComponent<SkinnedMeshRenderer>();
            if (footSkin != null)
            {
                footSkin.updateWhenOffscreen = true;
            }
            // The girl is deactivated before her hair part loads and the boy after his. Both end
            // inactive.
            mPlayerObj.SetActive(false);
            mPlayerObj.transform.position = Vector3.zero;
            mPlayerObj.transform.localEulerAngles = Vector3.up * 180;
            Res hairRes = Singleton<TablePool>.Instance.GetDataByKey<Res>(90);
            roleControllergirl.LoadPart(hairRes.path, 90, hairRes.partType, hairRes.meshName, hairRes.parts, hairRes.version);

            assetbundle.Unload(false);
        }
        else
        {
            sex = 0;
            Res bodyRes = Singleton<TablePool>.Instance.GetDataByKey<Res>(2000020000);
            string bodyAssetBundle = "boy";
            string path = Application.persistentDataPath + "/" + bodyAssetBundle;
            AssetBundle assetbundle = AssetBundle.LoadFromFile(path);
            GameObject panelPrefab = assetbundle.LoadAsset(bodyAssetBundle) as GameObject;
            mPlayerObj = GameObject.Instantiate(panelPrefab) as GameObject;

            var meshes = mPlayerObj.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var mesh in meshes)
            {
                mesh.sharedMaterial.shader = Shader.Find("PQ/PQ_Skin"); ;
            }
            RoleController roleControllerboy = mPlayerObj.AddComponent<RoleController>();
            SkinnedMeshRenderer footSkin = roleControllerboy.transform.FindChild("foot").GetComponent<SkinnedMeshRenderer>();
            if (footSkin != null)
            {
                footSkin.updateWhenOffscreen = true;
            }
            Animator animatorObj = mPlayerObj.GetComponent<Animator>();
            Debug.Log("animatorObj is :" + animatorObj.name);
            // Normal mode advances the Animator in the regular update loop, scaled by
            // Time.timeScale.
            animatorObj.updateMode = AnimatorUpdateMode.Normal;
            mPlayerObj.transform.position = Vector3.zero;
            mPlayerObj.transform.localEulerAngles = Vector3.up * 180;
            Res hairRes = Singleton<TablePool>.Instance.GetDataByKey<Res>(134);
            roleControllerboy.LoadPart(hairRes.path, 134, hairRes.partType, hairRes.meshName, hairRes.parts, hairRes.version);

            mPlayerObj.SetActive(false);
            assetbundle.Unload(false);
        }

        // With no other yield, all of the method runs inside the StartCoroutine call.
        yield break;

    }

    /// <summary>
    /// Builds the ReqSavePlayerModel request from AvatarUtils.equips. Each equip's Res partType
    /// selects a key: hair, glove, shoe, clothes, trousers, or one of eleven ornament slots. When
    /// two equips map to one key, the one iterated later wins. Equips with no Res row are skipped.
    /// </summary>
    public void CheckRoleCreated()
    {
        mPlayerObj.transform.position = Vector3.zero;
        JObject obj = new JObject();
        Dictionary<string, string> odict = new Dictionary<string, string>();
        List<int> listId = new List<int>();
        // Slots 201 to 211 start at "-1", the value kept by any slot that no equip fills.
        for (int i = 201; i < 212; ++i)
        {
            odict.Add(i.ToString(), "-1");
        }
        foreach (KeyValuePair<int, AvatarUtils.EquipInfo> eq in AvatarUtils.equips)
        {
            int resId = eq.Value.resId;
            Res res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
            if (null != res)
            {
                Debug.Log("table:" + res.partType);
            }
            else
            {
                continue;
            }

            switch (res.partType)
            {
                case 14: //头发
                    obj["hair"] = resId;
                    listId.Add(resId);
                    Debug.Log("CheckRoleCreated hair: " + resId);
                    break;
                case 18: // 手套
                case 35:
                    obj["glove"] = resId;
                    listId.Add(resId);
                    Debug.Log("CheckRoleCreated glove: " + resId);
                    break;
                case 19: // 鞋子
                case 34:
                    obj["shoe"] = resId;
                    listId.Add(resId);
                    Debug.Log("CheckRoleCreated shoe: " + resId);
                    break;
                case 15: // 衣服
                case 16:
                case 32:
                case 33: //连衣裙
                case 37: // 裙子
                case 38: // 女上衣
                case 39: // 女裙子
                    obj["clothes"] = resId;
                    listId.Add(resId);
                    Debug.Log("CheckRoleCreated clothes: " + resId);
                    break;
                case 17: // 裤子
                case 36: // 男裤子
                    obj["trousers"] = resId;
                    listId.Add(resId);
                    Debug.Log("CheckRoleCreated action: " + resId);
                    break;
                // Part types 21 to 31 map to slot 180 plus the type: 21 goes to "201" and 31 to
                // "211".
                case 21://装饰
                    odict["201"] = resId.ToString();
                    listId.Add(resId);
                    break;
                case 22://装饰
                    odict["202"] = resId.ToString();
                    listId.Add(resId);
                    break;
                case 23://装饰
                    odict["203"] = resId.ToString();
                    listId.Add(resId);
                    break;
                case 24://装饰
                    odict["204"] = resId.ToString();
                    listId.Add(resId);
                    break;
                case 25://装饰
                    odict["205"] = resId.ToString();
                    listId.Add(resId);
                    break;
                case 26://装饰
                    odict["206"] = resId.ToString();
                    listId.Add(resId);
                    break;
                case 27://装饰
                    odict["207"] = resId.ToString();
                    listId.Add(resId);
                    break;
                case 28://装饰
                    odict["208"] = resId.ToString();
                    listId.Add(resId);
                    break;
                case 29://装饰
                    odict["209"] = resId.ToString();
                    listId.Add(resId);
                    break;
                case 30://装饰
                    odict["210"] = resId.ToString();
                    listId.Add(resId);
                    break;
                case 31://装饰
                    odict["211"] = resId.ToString();
                    listId.Add(resId);
                    break;

                default: break;
            }
        }
        // The slots become an array of one-key objects such as {"201": "-1"}, in slot order.
        // ToString turns that array into indented JSON text, which obj holds as a string rather
        // than a nested array.
        JArray ojson = new JArray();
        for (int i = 201; i < 212; ++i)
        {
            JObject tempObj=new JObject();
            tempObj[i.ToString()] = odict[i.ToString()];
            ojson.Add(tempObj);
        }
        obj["ornament"] = ojson.ToString();
        obj["roleSex"] = sex;
        obj["first"] = true;
        Debug.Log(obj.ToString());
        SingletonObject<MessageMng>.Instance.SendMessage("ReqSavePlayerModel", obj.ToString());
    }

    public override void BackToScene()
    {
        // Places the model at x = -0.1 and shows InitRolePanel when GetPanel returns one.
        mPlayerObj.transform.position = Vector3.left * 0.1f;
        PanelBase panel = Singleton<UIControl>.Instance.GetPanel("InitRolePanel");
        if (null != panel)
        {
            panel.Show(true);
        }
    }

    //人物x轴的偏移，left->right
    public void PlayTween(bool forward)
    {
        // The first call only adds and configures the tweens and ignores forward: x slides from
        // 0.1 to 0.45 and yaw turns from -180 to -158.5, over 0.1 s each. Later calls play both
        // tweens forward or in reverse.
        TweenPosition toRight = mPlayerObj.GetComponent<TweenPosition>();
        TweenRotation turnLeft = mPlayerObj.GetComponent<TweenRotation>();
        if (null == toRight)
        {
            toRight = mPlayerObj.AddComponent<TweenPosition>();
            toRight.from = Vector3.right * 0.1f;
            toRight.to = Vector3.right * 0.45f;
            toRight.duration = .1f;
            turnLeft = mPlayerObj.AddComponent<TweenRotation>();
            turnLeft.from = Vector3.up * -180;
            turnLeft.to = Vector3.up * -158.5f;
            turnLeft.duration = .1f;
        }
        else
        {
            if (forward)
            {
                toRight.PlayForward();
                turnLeft.PlayForward();
            }
            else
            {
                turnLeft.PlayReverse();
                toRight.PlayReverse();
            }
        }
    }

    public void LightOC()
    {
        // Toggles against the exact value it stores. Any intensity other than 0.77, such as 1.27
        // after LightScene, becomes 0.77, and 0.77 becomes 0.
        if (light.intensity == 0.77f)
        {
            light.intensity = 0;
        }
        else
        {
            light.intensity = 0.77f;
        }
    }

    /// <summary>
    /// mDialog1 and mDialog2 open the flow, and mDialoggirl is also the third line in LoginControl.
    /// SetDialogSex picks mDialogboy or mDialoggirl.
    /// </summary>
    private const string mDialog1 = "你好~欢迎来到OwO次元";
    private const string mDialog2 = "我是O酱，你的专属次元伴侣\r\n你心中的我会是什么样子呢？在这之前，先为我确定一个性别吧~性别一旦确定后便无法更改，想好了吗？";
    private const string mDialogboy = "嗨！终于见面啦！从今天起我就是你的次元伴侣了，有什么想说的话和想问的问题尽管来找我吧！\r\n";
    private const string mDialoggirl = "嗨~终于能和你见面啦~从今天起我就是你的次元伴侣了，有什么想说的话和想问的问题就请跟我讲吧~\r\n";
    private GameObject mPlayerObj = null;
    private GameObject bg1Tex;
    private GameObject bg2Tex;
    private GameObject bg3Tex;
    private GameObject mask;
    private Light light;
    /// <summary>
    /// 1 for the girl and 0 for the boy. LoadRoleObject writes it, and CheckRoleCreated sends it as
    /// roleSex.
    /// </summary>
    public int sex = 0;
    private float ahf = 1.0f;
    private string dialog = string.Empty;
    private string dialogname = "O酱";
    /// <summary>
    /// Public. Within this class these are only read and reset to false, and a true value ends the
    /// current typing loop on its next pass.
    /// </summary>
    public bool skipDialog = false;
    public bool changeSex = false;
    private int dialogindex = 0;
}
