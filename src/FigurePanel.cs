/*
 * Drives a character dressing screen: it builds a scrolling grid of owned items for one body part,
 * lets the player equip or remove items on the 3D model, shows each item's name and description,
 * and asks for save confirmation before the player leaves. Init wires the widgets; Show rebuilds
 * the equipped-slot map; a one-second delayed tick then unlocks the part buttons. A part button
 * loads a list into m_id and restarts the InitItemList coroutine, which makes one row per item and
 * starts icon downloads. Item clicks update the static hasClickedDic and the row tags. Back, user
 * and settings buttons all run the same check-then-confirm path before switching screens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LantaVio;
using LantaVio.Message;
using LantaVio.Table;
using LantaVio.Core;

/// <summary>
/// A panel whose widgets are found by child path. The panel-level confirm dialog and each part
/// button's child use the same name "Sprite", so mTip resolves to different objects depending on
/// which transform it is searched from.
/// </summary>
public class FigurePanel : PanelBase
{
    /// <summary>
    /// Child paths relative to the panel root, passed to AddSubObject in Init and later to
    /// FindSubObject.
    /// </summary>
    const string mNextBtn = "NextBtn";
    const string mBacktBtn = "BackBtn";

    const string mPartModule = "Part";

    /// <summary>
    /// Part selector buttons. Their click handlers are attached in TimeTickcount, not in Init, so
    /// they stay unresponsive until that tick has run.
    /// </summary>
    const string mDressBtn = "Part/DressBtn";
    const string mDress2Btn = "Part/Dress2Btn";
    const string mHairBtn = "Part/HairBtn";
    const string mShoesBtn = "Part/ShoesBtn";
    const string mRingsBtn = "Part/RingsBtn";
    const string mAnimBtn = "Part/AnimBtn";
    const string mBgBtn = "Part/BgBtn";
    const string mPicBtn = "Part/PictureBtn";

    /// <summary>
    /// The item list module and the UIGrid that InitItemList fills with one row per item id.
    /// </summary>
    const string mEquipModule = "Equip";
    const string mEquipList = "Equip/List/UIGrid";

    /// <summary>
    /// Name and description area, filled by SetItemDesc, with the three buttons that send the
    /// current Cid.
    /// </summary>
    const string mIntroModule = "Intro";
    const string mIntroTitle = "Intro/Title";
    const string mIntroText = "Intro/Scroll View/Label";
    const string mScrollView = "Intro/Scroll View";

    const string mDescBtn = "Intro/DescBtn";
    const string mTitleBtn = "Intro/TitleBtn";
    const string mPriceBtn = "Intro/PriceBtn";

    const string mShowBtn = "ShowBtn";
    const string mSpinBtn = "SpinBtn";

    /// <summary>
    /// Dim background and OK button, shown while a list is open and hidden again by OK, Yes, Back,
    /// user and settings.
    /// </summary>
    const string mbg = "Part/bg";
    const string mokBtn = "OkBtn";

    /// <summary>
    /// Confirm dialog shown when leaving with unsaved changes, and a second dialog shown when too
    /// many ornament slots are filled.
    /// </summary>
    const string mTip = "Sprite";
    const string mYes = "Sprite/yes";
    const string mNo = "Sprite/no";

    const string mTipTooMuch = "SpriteTooMuchOrnament";
    const string mYesTooMuch = "SpriteTooMuchOrnament/yes";

    const string mTop = "Top";
    const string mUser = "Top/UserCenter";
    const string mSet = "Top/Setting";

    /// <summary>
    /// True once the show button has switched to the full-model view with mouse spin;
    /// ResetShowStatus clears it when a part list is opened.
    /// </summary>
    bool bShow = false;
    /// <summary>
    /// Where OnClickYesBtn goes after saving: 0 returns to MainPanel, 1 sends ReqUserCenter "1", 2
    /// sends ReqUserCenter "2". Back, user and settings set it before the dialog can appear.
    /// </summary>
    int toScene = 0;
    /// <summary>
    /// Input gate: 0 before the first Show, 1 while waiting for TimeTickcount, -1 once ready. Most
    /// handlers return while it is positive, and Back also requires exactly -1.
    /// </summary>
    int activeTime = 0;
    /// <summary>
    /// Cid of the selected or equipped item. OnClickDescBtn only sends it when it is positive, and
    /// unequipping resets it to 0.
    /// </summary>
    int Cid = 0;

    /// <summary>
    /// Makes the timer setup in Show run only on the first call.
    /// </summary>
    bool isfirst = true;

    string m_type;
    /// <summary>
    /// Item ids for the list currently shown. The Init*List methods replace this reference before
    /// restarting InitItemList.
    /// </summary>
    List<int> m_id = new List<int>();
    /// <summary>
    /// Table id of the item whose description is shown, or -1 after unequipping.
    /// </summary>
    public int ResId = -1;

    public FigurePanel()
    { }
    /// <summary>
    /// Maps a part type to the equipped Res id for that slot. A removed item leaves its slot with
    /// the value 0 instead of deleting the key, which is why counts test for values above 0. Being
    /// static, it is shared and outlives the panel.
    /// </summary>
    public static Dictionary<int, int> hasClickedDic = new Dictionary<int, int>();
    /// <summary>
    /// Per-item icon downloads for the full icon (iconList) and the line icon (iconLineList), keyed
    /// by Res id. An entry is added as soon as a download starts, so a later list build does not
    /// start it again, and it is removed on failure so a later build can retry.
    /// </summary>
    public static Dictionary<int, WWW> iconList = new Dictionary<int, WWW>();
    public static Dictionary<int, WWW> iconLineList = new Dictionary<int, WWW>();
    /// <summary>
    /// Registers every widget path and hides the list and intro modules. Any exception is logged as
    /// fatal, and registration stops at the failing widget.
    /// </summary>
    public override void Init()
    {
        base.Init();
        try
        {
            // The dim background starts hidden; InitItemList turns it on when a list opens.
            UISprite bgtween = AddSubObject<UISprite>(mbg);
            bgtween.enabled = false;
            Transform partModule = AddSubObject<Transform>(mPartModule);

            Transform equipModule = AddSubObject<Transform>(mEquipModule);
            AddSubObject<UIGrid>(mEquipList);
            NGUITools.SetActive(equipModule.gameObject, false);
            Transform introModule = AddSubObject<Transform>(mIntroModule);
            AddSubObject<UILabel>(mIntroText);
            AddSubObject<UILabel>(mIntroTitle);
            AddSubObject<UISprite>(mTip);
            AddSubObject<UISprite>(mTipTooMuch);
            AddSubObject<Transform>(mScrollView);
            NGUITools.SetActive(introModule.gameObject, false);

            // The show, title, description and price buttons are wired here. The part buttons are
            // wired later in TimeTickcount.
            UIWidget showBtn = AddSubObject<UIWidget>(mShowBtn);
            UIEventListener.Get(showBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickShowBtn);

            UIWidget titleBtn = AddSubObject<UIWidget>(mTitleBtn);
            UIWidget descBtn = AddSubObject<UIWidget>(mDescBtn);
            UIWidget priceBtn = AddSubObject<UIWidget>(mPriceBtn);
            UIEventListener.Get(titleBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickDescBtn);
            UIEventListener.Get(descBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickDescBtn);
            UIEventListener.Get(priceBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickDescBtn);

            // The OK button is hidden until a list is opened.
            UIButton okBtn = AddSubObject<UIButton>(mokBtn);
            okBtn.gameObject.SetActive(false);
            if (null != okBtn)
            {
                UIEventListener.Get(okBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickOkBtn);
            }

            UIButton backBtn = AddSubObject<UIButton>(mBacktBtn);
            if (null != backBtn)
            {
                UIEventListener.Get(backBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickBackBtn);
            }
            // Yes and No belong to the unsaved-changes dialog; the next button closes the
            // too-many-ornaments dialog.
            UIButton yesBtn = AddSubObject<UIButton>(mYes);
            if (null != yesBtn)
            {
                UIEventListener.Get(yesBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickYesBtn);
            }
            UIButton noBtn = AddSubObject<UIButton>(mNo);
            if (null != noBtn)
            {
                UIEventListener.Get(noBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickNoBtn);
            }
            UIButton yestoomuchBtn = AddSubObject<UIButton>(mYesTooMuch);
            if (null != yestoomuchBtn)
            {
                UIEventListener.Get(yestoomuchBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickYesTooMuchBtn);
            }
            UIButton userBtn = AddSubObject<UIButton>(mUser);
            if (null != userBtn)
            {
                UIEventListener.Get(userBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickUserBtn);
            }
            UIButton setBtn = AddSubObject<UIButton>(mSet);
            if (null != setBtn)
            {
                UIEventListener.Get(setBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickSetBtn);
            }
            // Registered here so that TimeTickcount, ResetShowStatus and OnClickShowBtn can find
            // the spin control later.
            AddSubObject<SpinWithMouse>(mSpinBtn);
            AddSubObject<UISprite>(mTop);
        }
        catch (System.Exception ex)
        {
            LogManager.Log(ex.ToString(), LogType.Fatal);
        }
    }
    /// <summary>
    /// On activation, rebuilds hasClickedDic from the avatar's current equips: part type to res id.
    /// For example, an equip with resId 1203 whose Res row has partType 2 gives hasClickedDic[2] =
    /// 1203. If two equips share a part type, the later one wins.
    /// </summary>
    public override void Show(bool active)
    {
        base.Show(active);
        if (active)
        {
            hasClickedDic.Clear();
            foreach (KeyValuePair<int, AvatarUtils.EquipInfo> kvp in AvatarUtils.equips)
            {
                int resid = kvp.Value.resId;
                Res resd = Singleton<TablePool>.Instance.GetDataByKey<Res>(resid);
                hasClickedDic[resd.partType] = resid;
            }
        }
        // First show only. If the scene has loaded a model, TimeTickcount is scheduled one second
        // later and input stays locked (activeTime 1). Otherwise the gate is opened at once, but
        // the part buttons are not wired.
        if (isfirst)
        {
            activeTime = 1;
            if (((MainScene)SceneBase.Instance).loadmodel)
            {
                InvokeRepeating("TimeTickcount", 1f, 1f);
            }
            else
            {
                activeTime = -1;
            }
            isfirst = false;
        }
    }
    /// <summary>
    /// Lets other code run the same one-second delayed unlock, for example once a model exists
    /// after the first Show took the no-model branch.
    /// </summary>
    public void Showfigure()
    {
        InvokeRepeating("TimeTickcount", 1f, 1f);
    }
    /// <summary>
    /// Runs once per schedule: CancelInvoke stops the repeat immediately. It turns the part row
    /// from an animated intro into working buttons, points the spin control at the body, and opens
    /// the input gate.
    /// </summary>
    void TimeTickcount()
    {
        Debug.Log("-----TIME");
        CancelInvoke("TimeTickcount");

        Transform partModule = FindSubObject<Transform>(mPartModule);

        // Each TweenAlpha under Part is removed at once and replaced with a UIButton on the same
        // object, so the intro fade is finished before the buttons take clicks.
        TweenAlpha[] tweens = partModule.GetComponentsInChildren<TweenAlpha>();
        foreach (TweenAlpha tween in tweens)
        {
            GameObject child = tween.gameObject;
            GameObject.DestroyImmediate(tween);
            child.AddComponent<UIButton>();
        }

        // Each part button gets its click handler, its UIToggle enabled, and its own "Sprite"
        // child shown.
        UIButton dressBtn = AddSubObject<UIButton>(mDressBtn);
        if (null != dressBtn)
        {
            UIEventListener.Get(dressBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickDressBtn);
        }
        dressBtn.GetComponent<UIToggle>().enabled = true;
        dressBtn.transform.FindChild(mTip).gameObject.SetActive(true);

        UIButton dress2Btn = AddSubObject<UIButton>(mDress2Btn);
        if (null != dress2Btn)
        {
            UIEventListener.Get(dress2Btn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickDress2Btn);
        }
        dress2Btn.GetComponent<UIToggle>().enabled = true;
        dress2Btn.transform.FindChild(mTip).gameObject.SetActive(true);

        UIButton hairBtn = AddSubObject<UIButton>(mHairBtn);
        if (null != hairBtn)
        {
            UIEventListener.Get(hairBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickHairBtn);
        }
        hairBtn.GetComponent<UIToggle>().enabled = true;
        hairBtn.transform.FindChild(mTip).gameObject.SetActive(true);
        //新加饰品

        UIButton shoesBtn = AddSubObject<UIButton>(mShoesBtn);
        if (null != shoesBtn)
        {
            UIEventListener.Get(shoesBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickShoesBtn);
        }
        shoesBtn.GetComponent<UIToggle>().enabled = true;
        shoesBtn.transform.FindChild(mTip).gameObject.SetActive(true);

        UIButton ringsBtn = AddSubObject<UIButton>(mRingsBtn);
        if (null != ringsBtn)
        {
            UIEventListener.Get(ringsBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickRingsBtn);
        }
        ringsBtn.GetComponent<UIToggle>().enabled = true;
        ringsBtn.transform.FindChild(mTip).gameObject.SetActive(true);
        //饰品结束

        UIButton animBtn = AddSubObject<UIButton>(mAnimBtn);
        if (null != animBtn)
        {
            UIEventListener.Get(animBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickAnimBtn);
        }
        UIButton bgBtn = AddSubObject<UIButton>(mBgBtn);
        if (null != bgBtn)
        {
            UIEventListener.Get(bgBtn.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickBgBtn);
        }
        // The spin control rotates the scene's body transform, which must exist by this time.
        SpinWithMouse spin = FindSubObject<SpinWithMouse>(mSpinBtn);
        spin.target = ((MainScene)SceneBase.Instance).mBody.transform;

        // Unlocking last means a click cannot reach a half-wired button.
        activeTime = -1;
    }
    /// <summary>
    /// Coroutine that opens the list view and rebuilds the grid for m_id, adding one row per frame.
    /// The Init*List methods start and stop it by name, so a new part selection aborts a build
    /// still in progress.
    /// </summary>
    IEnumerator InitItemList()
    {
        UISprite bg = FindSubObject<UISprite>(mbg);
        bg.enabled = true;
        UIButton okBtn = FindSubObject<UIButton>(mokBtn);
        okBtn.gameObject.SetActive(true);
        Transform introModule = FindSubObject<Transform>(mIntroModule);
        NGUITools.SetActive(introModule.gameObject, true);
        Transform equipModule = FindSubObject<Transform>(mEquipModule);
        // The open tween only plays when the equip module was hidden, so switching parts while the
        // list is visible does not replay it.
        if (!equipModule.gameObject.activeInHierarchy)
        {
            NGUITools.SetActive(equipModule.gameObject, true);
            ((MainScene)SceneBase.Instance).PlayTweenfig(true);
        }

        // Loads the row prefab from a bundle file named "item" in persistent data. Unload(false)
        // frees the bundle but keeps the loaded prefab usable.
        string path = Application.persistentDataPath + "/" + "Item".ToLower();
        AssetBundle assetbundle = AssetBundle.LoadFromFile(path);

        GameObject prefab = assetbundle.LoadAsset("Item") as GameObject;
        assetbundle.Unload(false);

        UIGrid grid = FindSubObject<UIGrid>(mEquipList);
        if (null != prefab && null != grid)
        {
            GameObject firstobj = null;
            // GetComponentsInChildren includes the grid's own transform, so it is skipped. Destroy
            // is deferred, so old rows are only removed at the end of the frame.
            foreach (Transform child in grid.GetComponentsInChildren<Transform>())
            {
                if (!child.Equals(grid.transform))
                {
                    GameObject.Destroy(child.gameObject);
                }
            }

            // With no items, the grid is left empty and the coroutine ends before any centering.
            if (m_id.Count == 0)
            {
                yield break;
            }

            Transform focus = null;
            for (int index = 0; index < m_id.Count; ++index)
            {
                // Each row is named by its Res id. DownloadIcon finds the row by that name, and
                // OnClickItemBtn parses it back into the id.
                GameObject obj = NGUITools.AddChild(grid.gameObject, prefab);
                obj.name = m_id[index].ToString();

                if (index == 0)
                {
                    firstobj = obj;
                }

                Res tbl = Singleton<TablePool>.Instance.GetDataByKey<Res>(m_id[index]);
                UITexture icon = obj.transform.FindChild("Icon").GetComponent<UITexture>();
                UITexture icon2 = obj.transform.FindChild("Icon2").GetComponent<UITexture>();
                // Rows start with the line icon visible; only equipped rows switch to the full
                // icon.
                icon.enabled = false;
                icon2.enabled = true;
                obj.GetComponent<Progress>().thisid = tbl.path;
                string iconPath = "Res/Icon/";

                // A cached, finished download is applied now. A cached download still in flight is
                // left alone, because it sets the texture itself when done. With no cache entry, a
                // new download is started.
                if (iconList.ContainsKey(m_id[index]))
                {
                    if (iconList[m_id[index]].isDone)
                    {
                        icon.mainTexture = iconList[m_id[index]].assetBundle.LoadAsset(tbl.icon) as Texture;
                    }
                }
                else
                {
                    StartCoroutine(DownloadIcon(iconPath, tbl.icon, tbl.version, false, m_id[index]));
                }
                if (iconLineList.ContainsKey(m_id[index]))
                {
                    if (iconLineList[m_id[index]].isDone)
                    {
                        icon2.mainTexture = iconLineList[m_id[index]].assetBundle.LoadAsset(tbl.icon2) as Texture;
                    }
                }
                else
                {
                    StartCoroutine(DownloadIcon(iconPath,tbl.icon2,tbl.version,true,m_id[index]));
                }
                Debug.Log(m_id[index]+" use icon: "+tbl.icon2);
                UISprite tag = obj.transform.FindChild("Tag").GetComponent<UISprite>();
                // Tag state: any slot holding this id shows the equipped sprite and makes this row
                // the focus, so with several equipped rows the last one wins. An id that was
                // clicked before (a PlayerPrefs key) gets no tag. Everything else gets the
                // new-item tag.
                if (hasClickedDic.ContainsValue(tbl.id))
                {
                    tag.enabled = true;
                    tag.spriteName = "已装备标记";
                    icon.enabled = true;
                    icon2.enabled = false;
                    focus = obj.transform;
                    SetItemDesc(tbl.id);
                    ResId = tbl.id;
                    Cid = tbl.cid;
                }
                else  if (PlayerPrefs.HasKey(tbl.id.ToString()))
                {
                    tag.enabled = false;
                }
                else
                {
                    tag.enabled = true;
                    tag.spriteName = "N标记";
                }
                // Repositions after every row and yields a frame each time, so a long list appears
                // one row at a time.
                grid.repositionNow = true;
                UIEventListener.Get(obj).onClick += new UIEventListener.VoidDelegate(OnClickItemBtn);

                yield return new WaitForEndOfFrame();
            }

            // Centers on the equipped row. If none is equipped, it centers on the first row and
            // hides the intro.
            UICenterOnChild center = grid.GetComponent<UICenterOnChild>();
            if (focus != null)
            {
                center.CenterOn(focus);
            }
            else
            {
                center.CenterOn(firstobj.transform);
                SetItemDesc(-1);
            }
        }
    }
    /// <summary>
    /// Fetches one icon bundle through Unity's versioned cache, where a higher ver forces a new
    /// download. On success the named asset is put on the Icon or Icon2 texture of the scene object
    /// named by the id, if one exists.
    /// </summary>
    IEnumerator DownloadIcon(string iconPath, string iconname, int ver, bool line,int id)
    {
        WWW www = WWW.LoadFromCacheOrDownload(BundleManager.HttpPath + iconPath + iconname, ver);
        // Registering before the yield marks the download as in progress for InitItemList. Add
        // throws if the id is already present.
        if (line)
        {
            iconLineList.Add(id, www);
        }
        else
        {
            iconList.Add(id, www);
        }
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            if (line)
            {
                if (GameObject.Find(id.ToString()) != null)
                {
                    GameObject.Find(id.ToString()).transform.Find("Icon2").GetComponent<UITexture>().mainTexture = www.assetBundle.LoadAsset(iconname) as Texture;
                }
            }
            else
            {
                if (GameObject.Find(id.ToString()) != null)
                {
                    GameObject.Find(id.ToString()).transform.Find("Icon").GetComponent<UITexture>().mainTexture = www.assetBundle.LoadAsset(iconname) as Texture;
                }
            }
        }
        else
        {
            // A failed entry is dropped so the next list build starts a new download.
            if (line)
            {
                iconLineList.Remove(id);
            }
            else
            {
                iconList.Remove(id);
            }
        }
    }
    /// <summary>
    /// Stops any running list build, points m_id at the hair pack list (or a new empty list when
    /// the role has none), and restarts the build. The pack list is shared by reference, not
    /// copied.
    /// </summary>
    void InitHairList()
    {
        StopCoroutine("InitItemList");
        List<int> hairList = new List<int>();
        if (SingletonObject<RoleDataMng>.Instance.gRolePacksDic.ContainsKey(RoleDataMng.PacksType.Hair))
        {
             hairList = SingletonObject<RoleDataMng>.Instance.gRolePacksDic[RoleDataMng.PacksType.Hair];
        }
        m_type = "hair";
        // m_type is written here but not read anywhere else in this class.
        m_id = hairList;

        StartCoroutine("InitItemList");
    }
    void InitDressList()
    {
        StopCoroutine("InitItemList");
        List<int> dressList = new List<int>();
        if (SingletonObject<RoleDataMng>.Instance.gRolePacksDic.ContainsKey(RoleDataMng.PacksType.UpBody))
        {
             dressList = SingletonObject<RoleDataMng>.Instance.gRolePacksDic[RoleDataMng.PacksType.UpBody];
        }
        m_type = "cloth";
        m_id = dressList;
        StartCoroutine("InitItemList");
    }
    void InitDress2List()
    {
        StopCoroutine("InitItemList");
        List<int> dressList2 = new List<int>();
        if (SingletonObject<RoleDataMng>.Instance.gRolePacksDic.ContainsKey(RoleDataMng.PacksType.DownBody))
        {
             dressList2 = SingletonObject<RoleDataMng>.Instance.gRolePacksDic[RoleDataMng.PacksType.DownBody];
        }
        m_type = "cloth";
        m_id = dressList2;
        StartCoroutine("InitItemList");
    }
    void InitShoesList()
    {
        StopCoroutine("InitItemList");
        List<int> shoesList = new List<int>();
        if (SingletonObject<RoleDataMng>.Instance.gRolePacksDic.ContainsKey(RoleDataMng.PacksType.Shoe))
        {
             shoesList = SingletonObject<RoleDataMng>.Instance.gRolePacksDic[RoleDataMng.PacksType.Shoe];
        }
        m_type = "shoes";
        m_id = shoesList;
        StartCoroutine("InitItemList");
    }

     //新建戒指
    void InitRingsList()
    {
        // Unlike the other parts, rings merge several packs into a new list: the Glove_Ornament
        // pack followed by each pack type cast from 201 through 211 inclusive, in that order,
        // skipping types the role does not have.
        StopCoroutine("InitItemList");
        List<int> ringsList = new List<int>();
        if (SingletonObject<RoleDataMng>.Instance.gRolePacksDic.ContainsKey(RoleDataMng.PacksType.Glove_Ornament))

        {
            List<int> list = SingletonObject<RoleDataMng>.Instance.gRolePacksDic[RoleDataMng.PacksType.Glove_Ornament];
            for(int j = 0; j < list.Count; j++)
            {
                ringsList.Add(list[j]);
            }
        }
        for(int i = 201;i<=211;i++)
        {
            if(SingletonObject<RoleDataMng>.Instance.gRolePacksDic.ContainsKey((RoleDataMng.PacksType)i))
            {
                List<int> list2 = SingletonObject<RoleDataMng>.Instance.gRolePacksDic[(RoleDataMng.PacksType)i];
                for(int j = 0;j<list2.Count;j++)
                {
                    ringsList.Add(list2[j]);
                    Debug.Log("allList::" + list2[j]);
                }
            }
        }
        Debug.Log("allList.Count is : " + ringsList.Count);
        m_type = "rings";
        m_id = ringsList;
        StartCoroutine("InitItemList");
    }
    /// <summary>
    /// Leaving for the main panel. It first collapses the list view, and calls Check on the active
    /// body before reading ischange. If there are changes, the save dialog opens and OnClickYesBtn
    /// finishes the navigation using toScene 0. Otherwise it switches panels and hides the overlay.
    /// Israndon is cleared in both cases.
    /// </summary>
    public void OnClickBackBtn(GameObject btn)
    {
        // Requires exactly -1, so Back also does nothing before the first Show (activeTime 0).
        if (activeTime != -1)
        {
            return;
        }
        toScene = 0;
        // The show button is only visible while bShow is false, so this call switches to the full
        // view and closes the item list.
        if (FindSubObject<UIWidget>(mShowBtn).gameObject.activeSelf)
        {
            OnClickShowBtn(btn);
        }

        if (null != ((MainScene)SceneBase.Instance).mBody && ((MainScene)SceneBase.Instance).mBody.activeSelf)
            ((MainScene)SceneBase.Instance).Check();

        if (((MainScene)SceneBase.Instance).ischange)
        {
            UISprite tip = FindSubObject<UISprite>(mTip);
            tip.gameObject.SetActive(true);
        }
        else
        {
            Singleton<UIControl>.Instance.GetPanel("MainPanel").Show(true);
            Hide(true);
            UISprite bgtween = FindSubObject<UISprite>(mbg);
            if (bgtween.enabled)
            {
                bgtween.enabled = false;
            }
            UIButton okBtn = FindSubObject<UIButton>(mokBtn);
            if (okBtn.gameObject.activeSelf)
            {
                okBtn.gameObject.SetActive(false);
            }
        }
        RoleController.Instance.Israndon = false;
    }
    /// <summary>
    /// Confirms the current look: calls Check on the body if it is active, calls RoleCreat if
    /// ischange is then set, and hides the overlay.
    /// </summary>
    public void OnClickOkBtn(GameObject btn)
    {
        if (null != ((MainScene)SceneBase.Instance).mBody && ((MainScene)SceneBase.Instance).mBody.activeSelf)
            ((MainScene)SceneBase.Instance).Check();

        if (((MainScene)SceneBase.Instance).ischange)
        {
            ((MainScene)SceneBase.Instance).RoleCreat();
        }
        UISprite bgtween = FindSubObject<UISprite>(mbg);
        bgtween.enabled = false;
        UIButton okBtn = FindSubObject<UIButton>(mokBtn);
        okBtn.gameObject.SetActive(false);
    }
    /// <summary>
    /// The five part handlers share one pattern. They ignore clicks while locked or when no body
    /// exists, clear the description, load that part's list, and leave the full view.
    /// </summary>
    public void OnClickHairBtn(GameObject btn)
    {
        if (activeTime > 0 || ((MainScene)SceneBase.Instance).mBody == null)
        {
            return;
        }
        SetItemDesc(-1);
        InitHairList();

        ResetShowStatus();
    }
    public void OnClickDressBtn(GameObject btn)
    {
        if (activeTime > 0 || ((MainScene)SceneBase.Instance).mBody == null)
        {
            return;
        }
        SetItemDesc(-1);
        InitDressList();

        ResetShowStatus();
    }
     public void OnClickDress2Btn(GameObject btn)
    {
        if (activeTime > 0 || ((MainScene)SceneBase.Instance).mBody == null)
        {
            return;
        }
        SetItemDesc(-1);
        InitDress2List();

        ResetShowStatus();
    }

    public void OnClickShoesBtn(GameObject btn)
    {
        if (activeTime > 0 || ((MainScene)SceneBase.Instance).mBody == null)
        {
            return;
        }
        SetItemDesc(-1);
        InitShoesList();

        ResetShowStatus();
    }
    
    //新增按钮
    public void OnClickRingsBtn(GameObject btn)
    {
        if (activeTime > 0 ||((MainScene)SceneBase.Instance).mBody == null)
        {
            return;
        }
        SetItemDesc(-1);
        InitRingsList();

        ResetShowStatus();
    }
    /// <summary>
    /// Returns to list mode: the show button is visible again and the spin control is hidden.
    /// </summary>
    void ResetShowStatus()
    {
        bShow = false;
        UIWidget showBtn = FindSubObject<UIWidget>(mShowBtn);
        NGUITools.SetActive(showBtn.gameObject, true);
        SpinWithMouse spin = FindSubObject<SpinWithMouse>(mSpinBtn);
        NGUITools.SetActive(spin.gameObject, false);
    }
    /// <summary>
    /// Ornament limit check. It only applies to neck, mask and the FACE..EDG3 range. It counts
    /// filled slots among those types, and three or more blocks the new item. For example, NECK=5,
    /// MASK=0, FACE=9 and one EDG slot filled gives a count of 3, so the result is true. A slot
    /// already filled is counted, so with three filled even a same-slot swap is refused.
    /// </summary>
    bool IsTooMuchOrnament(int partType, int tableId)
    {
        if (partType == (int)ROLE_ITEM_DIC.NECK || partType == ((int)ROLE_ITEM_DIC.MASK) || (partType >= (int)ROLE_ITEM_DIC.FACE && partType <= (int)ROLE_ITEM_DIC.EDG3))
        {
            int count = 0;
            if (hasClickedDic.ContainsKey((int)ROLE_ITEM_DIC.NECK) && hasClickedDic[(int)ROLE_ITEM_DIC.NECK] > 0)
            {
                count++;
            }
            if (hasClickedDic.ContainsKey((int)ROLE_ITEM_DIC.MASK) && hasClickedDic[(int)ROLE_ITEM_DIC.MASK] > 0)
            {
                count++;
            }
            for (int i = (int)ROLE_ITEM_DIC.FACE; i <= (int)ROLE_ITEM_DIC.EDG3; i++)
            {
                if (hasClickedDic.ContainsKey(i) && hasClickedDic[i] > 0)
                {
                    count++;
                }
            }
            if (count >= 3)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Toggles one item. Clicking an equipped item removes it, except a BODY item, which cannot be
    /// removed. Clicking any other item passes the ornament limit, loads the part, clears
    /// conflicting slots, records it, and retags every row. Any exception, including a row name
    /// that is not a number, is logged and the click is dropped.
    /// </summary>
    public void OnClickItemBtn(GameObject btn)
    {
        if (activeTime > 0)
        {
            return;
        }
        try
        {
            int tableId = int.Parse(btn.name);
            Res resObj = Singleton<TablePool>.Instance.GetDataByKey<Res>(tableId);
            // Marks the item as seen, so its new-item tag does not come back in later list builds.
            PlayerPrefs.SetInt(tableId.ToString(), 1);
            if (hasClickedDic.ContainsValue(tableId))
            {
                if (resObj.partType == (int)ROLE_ITEM_DIC.BODY)
                {
                    return;
                }
                // 0 keeps the key but marks the slot empty, matching the >0 tests in
                // IsTooMuchOrnament.
                hasClickedDic[resObj.partType] = 0;
                RoleController.Instance.UnLoadPart(tableId, resObj.partType);
                UISprite tag = btn.transform.FindChild("Tag").GetComponent<UISprite>();
                UITexture icon= btn.transform.FindChild("Icon").GetComponent<UITexture>();
                UITexture icon2 = btn.transform.FindChild("Icon2").GetComponent<UITexture>();
                tag.enabled = false;
                icon.enabled = false;
                icon2.enabled = true;
                 ResId = -1;
                 Cid = 0;
            }
            else
            {
                // Over the limit, the warning appears and the whole list is hidden until
                // OnClickYesTooMuchBtn restores it.
                if (IsTooMuchOrnament(resObj.partType, tableId))
                {
                    UISprite tipTooMuch = FindSubObject<UISprite>(mTipTooMuch);
                    tipTooMuch.gameObject.SetActive(true);
                    Transform equipModule = FindSubObject<Transform>(mEquipModule);
                    GameObject grid = equipModule.FindChild("List").gameObject;
                    grid.SetActive(false);
                    return;
                }
                // This row's own "Sprite" child is handed to LoadPart. The part is only loaded
                // when that sprite is currently disabled.
                UISprite retTip = btn.transform.Find(mTip).GetComponent<UISprite>();

                if(!retTip.enabled)
                   RoleController.Instance.LoadPart(resObj.path, tableId, resObj.partType, resObj.meshName, resObj.parts, retTip, resObj.version);
                RoleController.Instance.PlayAnimRand();
                SetItemDesc(tableId);

                // First pass: every row showing the equipped tag goes back to the untagged,
                // line-icon look. The second pass below re-marks the rows that are still equipped.
                foreach (Transform trs in btn.transform.parent)
                {
                    UISprite tag = trs.FindChild("Tag").GetComponent<UISprite>();
                    UITexture icon = trs.FindChild("Icon").GetComponent<UITexture>();
                    UITexture icon2 = trs.FindChild("Icon2").GetComponent<UITexture>();
                    if (null != tag && tag.enabled && tag.spriteName == "已装备标记")
                    {
                        tag.enabled = false;
                        icon.enabled = false;
                        icon2.enabled = true;
                    }
                }

                // Parts that cannot be worn with the new part have their slots zeroed before the
                // new id is recorded.
                int[] destroyParts = AvatarUtils.GetDestoryPart(resObj.partType);
                if (destroyParts != null && destroyParts.Length > 0)
                {
                    foreach (int destroyPart in destroyParts)
                    {
                        if (hasClickedDic.ContainsKey(destroyPart))
                        {
                            hasClickedDic[destroyPart] = 0;
                        }
                    }
                }
                hasClickedDic[resObj.partType] = tableId;
                ResId = tableId;
                Cid = resObj.cid;

                // Second pass: rows whose id is in any slot get the equipped look, so a row
                // equipped in a different slot of a merged list (such as rings) keeps its tag.
                foreach (Transform trs in btn.transform.parent)
                {
                    int existedId = int.Parse(trs.name);
                    UISprite tag = trs.FindChild("Tag").GetComponent<UISprite>();
                    UITexture icon = trs.FindChild("Icon").GetComponent<UITexture>();
                    UITexture icon2 = trs.FindChild("Icon2").GetComponent<UITexture>();
                    if (hasClickedDic.ContainsValue(existedId))
                    {
                        if (null != tag)
                        {
                            tag.enabled = true;
                            tag.spriteName = "已装备标记";
                            icon.enabled = true;
                            icon2.enabled = false;
                        }
                    }
                    else if (PlayerPrefs.HasKey(existedId.ToString()))
                    {
                        tag.enabled = false;
                    }
                    else
                    {
                        tag.enabled = true;
                        tag.spriteName = "N标记";
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            LogManager.Log(ex.ToString(), LogType.Error);
        }
    }
    /// <summary>
    /// Switches to the full-model view. It hides the list and intro, plays the closing tween,
    /// unticks all five part toggles, swaps the show button for the spin control, and resets the
    /// top sprite. It only acts while bShow is false.
    /// </summary>
    public void OnClickShowBtn(GameObject btn)
    {
        if (activeTime > 0)
        {
            return;
        }
        if (!bShow)
        {
            Transform equipModule = FindSubObject<Transform>(mEquipModule);
            NGUITools.SetActive(equipModule.gameObject, false);
            Transform introModule = FindSubObject<Transform>(mIntroModule);
            NGUITools.SetActive(introModule.gameObject, false);
            ((MainScene)SceneBase.Instance).PlayTweenfig(false);

            bShow = true;
            UIButton btnbtn = FindSubObject<UIButton>(mDressBtn);
            if (null != btnbtn)
            {
                btnbtn.transform.GetComponent<UIToggle>().Set(false);
            }
            UIButton btnbtn2 = FindSubObject<UIButton>(mDress2Btn);
            if (null != btnbtn2)
            {
                btnbtn2.transform.GetComponent<UIToggle>().Set(false);
            }
            UIButton hairBtn = FindSubObject<UIButton>(mHairBtn);
            if (null != hairBtn)
            {
                hairBtn.transform.GetComponent<UIToggle>().Set(false);
            }
            UIButton btnbt = FindSubObject<UIButton>(mShoesBtn);
            if (null != btnbt)
            {
                btnbt.transform.GetComponent<UIToggle>().Set(false);
            }
            //新增
            UIButton btnbtnFnil = FindSubObject<UIButton>(mRingsBtn);
            if(null != btnbtnFnil)
            {
                btnbtnFnil.transform.GetComponent<UIToggle>().Set(false);
            }
            UIWidget showBtn = FindSubObject<UIWidget>(mShowBtn);
            NGUITools.SetActive(showBtn.gameObject, false);
            SpinWithMouse spin = FindSubObject<SpinWithMouse>(mSpinBtn);
            NGUITools.SetActive(spin.gameObject, true);
            TopbtnReset();
        }
    }

    /// <summary>
    /// Shared by the title, description and price buttons. It sends the selected item's Cid, and is
    /// not held back by the input gate.
    /// </summary>
    public void OnClickDescBtn(GameObject btn)
    {
        Debug.Log("OnClickDescBtn: " + Cid.ToString());
        if (Cid > 0)
        {
            SingletonObject<MessageMng>.Instance.SendMessage("ReqReadConomic", Cid.ToString());
        }
    }

    public void OnClickAnimBtn(GameObject btn)
    {
        if (activeTime > 0)
        {
            return;
        }
        RoleController.Instance.PlayAnimRand();
    }
    /// <summary>
    /// Changes the scene background at any time, including before TimeTickcount.
    /// </summary>
    public void OnClickBgBtn(GameObject btn)
    {
        ((MainScene)SceneBase.Instance).ChangeBackground();
    }

    /// <summary>
    /// Shows the text for one Res row. An id with no row, such as -1, hides the intro. The title is
    /// the name entry, a newline, then the title entry, and each part is skipped when its Dic id is
    /// 0 or below.
    /// </summary>
    public void SetItemDesc(int tblId)
    {
        try
        {
            Transform introModule = FindSubObject<Transform>(mIntroModule);
            Res tbl = Singleton<TablePool>.Instance.GetDataByKey<Res>(tblId);
            if (tbl == null)
            {
                NGUITools.SetActive(introModule.gameObject, false);
                return;
            }
            else
            {
                NGUITools.SetActive(introModule.gameObject, true);
            }

            Dic titleDic = null;
            Dic titDic = null;
            Dic descDic = null;
            string strName = string.Empty;
            string strDesc = string.Empty;

            if (tbl.name > 0)
            {
                titleDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(tbl.name);
                strName = titleDic.CN;
                strName += "\n";
            }
            if (tbl.title > 0)
            {

                titDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(tbl.title);
                strName += titDic.CN;
            }
            if (tbl.desc > 0)
            {
                descDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(tbl.desc);
                strDesc = descDic.CN;
            }

            UILabel introTitle = FindSubObject<UILabel>(mIntroTitle);
            UILabel introText = FindSubObject<UILabel>(mIntroText);
            introTitle.text = strName;
            introText.text = strDesc;

            // The collider is sized to the printed text and centered at half its width and minus
            // half its height. For example, 300x120 text gives a center of (150,-60), so the box
            // hangs down and right from the label's origin.
            float desx = (float)introText.printedSize.x;
            float desy = (float)introText.printedSize.y;
            introText.gameObject.GetComponent<BoxCollider>().size = introText.printedSize;
            introText.gameObject.GetComponent<BoxCollider>().center = new Vector3(desx / 2, -desy / 2, 0);

            // Each new description puts the scroll view back at its fixed starting offset.
            Transform scrollview = FindSubObject<Transform>(mScrollView);
            scrollview.transform.localPosition = new Vector3(-324f, 246f, 0f);
        }
        catch (UnityException ex)
        {
            LogManager.Log(ex.ToString(), LogType.Fatal);
        }
    }
    /// <summary>
    /// Save confirmation accepted. It hides the overlay and dialog, then passes a JSON object to
    /// the message manager's receive handler as if it had arrived, keyed RepSavePlayerModel with
    /// Firstlist's text as the value. It then goes where toScene says.
    /// </summary>
    public void OnClickYesBtn(GameObject btn)
    {
        UISprite bgtween = FindSubObject<UISprite>(mbg);
        if (bgtween.enabled)
        {
            bgtween.enabled = false;
        }
        UIButton okBtn = FindSubObject<UIButton>(mokBtn);
        if (okBtn.gameObject.activeSelf)
        {
            okBtn.gameObject.SetActive(false);
        }
        UISprite tip = FindSubObject<UISprite>(mTip);
        tip.gameObject.SetActive(false);
        SingletonObject<MessageMng>.Instance.OnMessageRecieved("{\"RepSavePlayerModel\": "+SingletonObject<RoleDataMng>.Instance.Firstlist.ToString()+"}");
        if (toScene == 0)
        {
            Singleton<UIControl>.Instance.GetPanel("MainPanel").Show(true);
            Hide(true);
        }
        else if (toScene == 1)
        {
            SingletonObject<MessageMng>.Instance.SendMessage("ReqUserCenter", "1");
        }
        else if (toScene == 2)
        {
            SingletonObject<MessageMng>.Instance.SendMessage("ReqUserCenter", "2");
        }
    }
    /// <summary>
    /// Declining only closes the dialog; the panel and toScene stay as they were.
    /// </summary>
    public void OnClickNoBtn(GameObject btn)
    {
        UISprite tip = FindSubObject<UISprite>(mTip);
        tip.gameObject.SetActive(false);
    }
    /// <summary>
    /// Closes the ornament warning and shows the item list that OnClickItemBtn hid.
    /// </summary>
    public void OnClickYesTooMuchBtn(GameObject btn)
    {
        UISprite tipTooMuch = FindSubObject<UISprite>(mTipTooMuch);
        tipTooMuch.gameObject.SetActive(false);
        Transform equipModule = FindSubObject<Transform>(mEquipModule);
        GameObject grid = equipModule.FindChild("List").gameObject;
        grid.SetActive(true);
    }
    /// <summary>
    /// Same path as Back, with toScene 1. Without changes, the top sprite copies the user button's
    /// "Sprite" child so the bar shows the chosen tab, the overlay hides, and ReqUserCenter "1" is
    /// sent.
    /// </summary>
    public void OnClickUserBtn(GameObject btn)
    {
        if (activeTime > 0)
        {
            return;
        }
        toScene = 1;
        if (FindSubObject<UIWidget>(mShowBtn).gameObject.activeSelf)
        {
            OnClickShowBtn(btn);
        }
        if (null != ((MainScene)SceneBase.Instance).mBody && ((MainScene)SceneBase.Instance).mBody.activeSelf)
            ((MainScene)SceneBase.Instance).Check();
        if (((MainScene)SceneBase.Instance).ischange)
        {
            UISprite tip = FindSubObject<UISprite>(mTip);
            tip.gameObject.SetActive(true);
        }
        else
        {
            UIButton demo = FindSubObject<UIButton>(mUser);
            UISprite sprite = FindSubObject<UISprite>(mTop);
            sprite.spriteName = demo.transform.Find(mTip).GetComponent<UISprite>().spriteName;

            UISprite bgtween = FindSubObject<UISprite>(mbg);
            if (bgtween.enabled)
            {
                bgtween.enabled = false;
            }
            UIButton okBtn = FindSubObject<UIButton>(mokBtn);
            if (okBtn.gameObject.activeSelf)
            {
                okBtn.gameObject.SetActive(false);
            }
            SingletonObject<MessageMng>.Instance.SendMessage("ReqUserCenter", "1");
        }
        Debug.Log("OnClickUserBtn");
    }
    /// <summary>
    /// Settings counterpart of OnClickUserBtn: toScene 2, and ReqUserCenter "2" is sent.
    /// </summary>
    public void OnClickSetBtn(GameObject btn)
    {
        if (activeTime > 0)
        {
            return;
        }
        toScene = 2;
        if (FindSubObject<UIWidget>(mShowBtn).gameObject.activeSelf)
        {
            OnClickShowBtn(btn);
        }
        if (null != ((MainScene)SceneBase.Instance).mBody && ((MainScene)SceneBase.Instance).mBody.activeSelf)
            ((MainScene)SceneBase.Instance).Check();
        if (((MainScene)SceneBase.Instance).ischange)
        {
            UISprite tip = FindSubObject<UISprite>(mTip);
            tip.gameObject.SetActive(true);
        }
        else
        {

            UIButton demo = FindSubObject<UIButton>(mSet);
            UISprite sprite = FindSubObject<UISprite>(mTop);
            sprite.spriteName = demo.transform.Find(mTip).GetComponent<UISprite>().spriteName;
            UISprite bgtween = FindSubObject<UISprite>(mbg);
            if (bgtween.enabled)
            {
                bgtween.enabled = false;
            }
            UIButton okBtn = FindSubObject<UIButton>(mokBtn);
            if (okBtn.gameObject.activeSelf)
            {
                okBtn.gameObject.SetActive(false);
            }
            SingletonObject<MessageMng>.Instance.SendMessage("ReqUserCenter", "2");
        }
        Debug.Log("OnClickSetBtn");
    }
    /// <summary>
    /// Puts the top bar sprite back to its default name; called when entering the full view.
    /// </summary>
    public void TopbtnReset()
    {
        UIButton demo = FindSubObject<UIButton>(mSet);
        UISprite sprite = FindSubObject<UISprite>(mTop);
        sprite.spriteName = "形象控件@2x";
        Debug.Log("RESET");
    }
    /// <summary>
    /// Unity calls this when the panel is disabled. It frees assets nothing references any more,
    /// such as textures from rows destroyed in earlier list builds.
    /// </summary>
    void OnDisable()
    {
        Resources.UnloadUnusedAssets();
        Debug.Log("UnloadUnusedAssets");
    }
}
