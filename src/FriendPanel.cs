/*
 * Shows a friend's worn outfit one slot at a time. InitParts sorts the worn resource ids into
 * clothing, hair and shoe slots, plus a dictionary of accessories. The tab handlers then either
 * fill the intro title and description for one slot through SetItemDesc, or, for the rings tab,
 * rebuild a list of accessory labels. Both paths leave the chosen item's cid in Cid, which the
 * title, description and price buttons send with a ReqReadConomic message. Init registers the
 * child paths with AddSubObject and wires every click handler. A tutorial overlay stays up, with
 * the scene's directional light off, until TeachManager.mFriendEquipmentTeach is set.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using LantaVio;
using LantaVio.Core;
using LantaVio.Table;
using LantaVio.Message;

public class FriendPanel : PanelBase
{

    /// <summary>
    /// Child paths under the panel, handed to AddSubObject and FindSubObject; Part holds the slot
    /// tabs, while Intro holds the text area and the accessory list.
    /// </summary>
    private const string mDressBtn = "Part/DressBtn";
    private const string mDress2Btn = "Part/Dress2Btn";
    private const string mHairBtn = "Part/HairBtn";
    private const string mShoesBtn = "Part/ShoesBtn";
    private const string mRingsBtn = "Part/RingsBtn";
    private const string mIntroObj = "Intro";
    private const string mIntroTitle = "Intro/Title";
    private const string mIntroDesc = "Intro/Scroll View/Desc";
    private const string mScrollView = "Intro/Scroll View";
    private const string mEquipmentScrollView = "Intro/EquipmentScrollView";
    private const string mEquipmentUIGrid = "Intro/EquipmentScrollView/Grid";
    private const string mEquipmentNum = "Intro/ScrollVieNum";
    private const string mDescBtn = "Intro/DescBtn";
    private const string mTitleBtn = "Intro/TitleBtn";
    private const string mPrinceBtn = "Intro/PriceBtn";
    private const string mAnimBtn = "Part/AnimBtn";
    private const string mBackBtn = "BackBtn";
    private const string mTeachBtn = "TeachButton";
    private const string mTeachSprite1 = "Part/TeachSprite1";
    private const string mTeachSprite2 = "Part/TeachSprite2";
    /// <summary>
    /// Cid is the cid of the item last chosen and is what OnClickDescBtn sends; the per-slot cid
    /// fields below keep what InitParts found, with 0 meaning nothing.
    /// </summary>
    private int Cid = 0;
    private int haircId = 0;
    private int cloth1cId = 0;
    private int cloth2cId = 0;
    private int shoescId = 0;
    private int handcId = 0;
    /// <summary>
    /// Resource ids per slot, with -1 for an empty slot; a tab tap copies the chosen slot's id into
    /// ResId.
    /// </summary>
    public int ResId = -1;
    private int hairId = -1;
    private int cloth1Id = -1;
    private int cloth2Id = -1;
    private int shoesId = -1;
    private int handId = -1;
    /// <summary>
    /// Set by the first back tap, so the scene request goes out once for this panel.
    /// </summary>
    private bool isback = false;
    /// <summary>
    /// Accessory resId mapped to its cid, filled by InitParts and enumerated to build the rings
    /// list.
    /// </summary>
    private Dictionary<int, int> mEquipmentDic = new Dictionary<int, int>();
    /// <summary>
    /// pointlist is read by the accessory label click handler, which indexes it by resId; it holds
    /// each accessory's cid row, whose toggle the tap switches on.
    /// </summary>
    private Dictionary<int, GameObject> pointlist = new Dictionary<int, GameObject>();


    public override void Init()
    {
        base.Init();

        UIButton button_back= AddSubObject<UIButton>(mBackBtn);
        UIEventListener.Get(button_back.gameObject).onClick += OnClickBackBtn;


        UIButton button_anim = AddSubObject<UIButton>(mAnimBtn);
        UIEventListener.Get(button_anim.gameObject).onClick += OnClickAnimBtn;

        UIWidget button_Title = AddSubObject<UIWidget>(mTitleBtn);
        UIWidget button_Desc = AddSubObject<UIWidget>(mDescBtn);
        UIWidget button_Prince = AddSubObject<UIWidget>(mPrinceBtn);
        // Title, description and price share one handler, so a tap on any of them sends the same
        // Cid.
        UIEventListener.Get(button_Title.gameObject).onClick += OnClickDescBtn;

        UIEventListener.Get(button_Desc.gameObject).onClick += OnClickDescBtn;

        UIEventListener.Get(button_Prince.gameObject).onClick += OnClickDescBtn;
        AddSubObject<Transform>(mIntroObj);
        AddSubObject<UILabel>(mIntroTitle);
        AddSubObject<UILabel>(mIntroDesc);
        AddSubObject<Transform>(mScrollView);
        AddSubObject<Transform>(mEquipmentScrollView);
        AddSubObject<UIGrid>(mEquipmentUIGrid);
        AddSubObject<UIGrid>(mEquipmentNum);

        // The accessory list starts hidden; InitEquipmentList shows the scroll view again after
        // building it, and SetItemDesc hides it when a slot tab is chosen.
        NGUITools.SetActive(FindSubObject<UIGrid>(mEquipmentNum).gameObject, false);
        NGUITools.SetActive(FindSubObject<Transform>(mEquipmentScrollView).gameObject, false);

        UIToggle button_Dress = AddSubObject<UIToggle>(mDressBtn);
        UIEventListener.Get(button_Dress.gameObject).onClick += OnClickDressBtn;

        UIToggle button_Dress2 = AddSubObject<UIToggle>(mDress2Btn);
        UIEventListener.Get(button_Dress2.gameObject).onClick += OnClickDress2Btn;

        UIToggle button_Hair = AddSubObject<UIToggle>(mHairBtn);
        UIEventListener.Get(button_Hair.gameObject).onClick += OnClickHairBtn;

        UIToggle button_Rings = AddSubObject<UIToggle>(mRingsBtn);
        UIEventListener.Get(button_Rings.gameObject).onClick += OnClickHandBtn;

        UIToggle button_Shoes = AddSubObject<UIToggle>(mShoesBtn);
        UIEventListener.Get(button_Shoes.gameObject).onClick += OnClickShoesBtn;

        UIButton button_Teach = AddSubObject<UIButton>(mTeachBtn);
        UIEventListener.Get(button_Teach.gameObject).onClick += OnClickTeachBtn;

        UISprite Sprite_Teach1 = AddSubObject<UISprite>(mTeachSprite1);
        UISprite Sprite_Teach2 = AddSubObject<UISprite>(mTeachSprite2);

        // While the tutorial flag is unset the overlay stays visible and the light is switched
        // off; OnClickTeachBtn reverses both.
        if (TeachManager.mFriendEquipmentTeach)
        {
            NGUITools.SetActive(Sprite_Teach1.gameObject, false);
            NGUITools.SetActive(Sprite_Teach2.gameObject, false);
            NGUITools.SetActive(button_Teach.gameObject, false);
        }
        else if (!TeachManager.mFriendEquipmentTeach)
        {
            Light directionalLight = GameObject.Find("Directional light").GetComponent<Light>();
            directionalLight.enabled = false;
        }
    }

    /// <summary>
    /// Resets every slot to empty, then files each id by the partType of its Res row, so a slot
    /// keeps the last id of its type in the array. mEquipmentDic is not reset here, and
    /// Dictionary.Add throws ArgumentException for a resId already in it.
    /// </summary>
    public void InitParts(int[] parts)
    {
        ResId = -1;
        hairId = -1;
        cloth1Id = -1;
        cloth2Id = -1;
        shoesId = -1;
        handId = -1;
        Cid = 0;
        haircId = 0;
        cloth1cId = 0;
        cloth2cId = 0;
        shoescId = 0;
        handcId = 0;
        for (int i = 0; i < parts.Length; i++)
        {
            int resId = parts[i];
            Debug.Log("resId:" + resId);
            // Ids of zero or less are skipped as empty entries.
            if (resId > 0)
            {
                Res _res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId);
                // For example, a row with partType 17 lands in cloth2Id, and one with partType 22
                // goes into mEquipmentDic.
                switch (_res.partType)
                {
                    // The slots group part types as the saved model does (MainScene.Check).
                    case 15:
                    case 16:
                    case 32:
                    case 33:
                    case 37:
                    case 38:
                    case 39: cloth1Id = resId; cloth1cId = _res.cid; break;
                    case 17:
                    case 36: cloth2Id = resId; cloth2cId = _res.cid; break;
                    case 14: hairId = resId; haircId = _res.cid; break;
                    case 18: mEquipmentDic.Add(resId, _res.cid); break;
                    case 21: mEquipmentDic.Add(resId, _res.cid); break;
                    case 22: mEquipmentDic.Add(resId, _res.cid); break;
                    case 23: mEquipmentDic.Add(resId, _res.cid); break;
                    case 24: mEquipmentDic.Add(resId, _res.cid); break;
                    case 25: mEquipmentDic.Add(resId, _res.cid); break;
                    case 26: mEquipmentDic.Add(resId, _res.cid); break;
                    case 27: mEquipmentDic.Add(resId, _res.cid); break;
                    case 28: mEquipmentDic.Add(resId, _res.cid); break;
                    case 29: mEquipmentDic.Add(resId, _res.cid); break;
                    case 30: mEquipmentDic.Add(resId, _res.cid); break;
                    case 31: mEquipmentDic.Add(resId, _res.cid); break;
                    case 35: mEquipmentDic.Add(resId, _res.cid); break;
                    case 19:
                    case 34: shoesId = resId; shoescId = _res.cid; break;
                    default: break;
                }
            }
        }
    }


    /// <summary>
    /// Each slot tab copies its slot's id and cid into ResId and Cid, then shows its text; an empty
    /// slot passes -1, and SetItemDesc hides the intro when no Res row comes back.
    /// </summary>
    public void OnClickDressBtn(GameObject btn)
    {
        ResId = cloth1Id;
        Cid = cloth1cId;
        {
            SetItemDesc(cloth1Id);
        }

    }
    public void OnClickDress2Btn(GameObject btn)
    {
        ResId = cloth2Id;
        Cid = cloth2cId;
        {
            SetItemDesc(cloth2Id);
        }
    }
    public void OnClickHairBtn(GameObject btn)
    {
        ResId = hairId;
        Cid = haircId;

        {
            SetItemDesc(hairId);
        }
    }
    /// <summary>
    /// The rings tab leaves ResId alone; Cid is set instead by InitEquipmentList and by the
    /// accessory label taps.
    /// </summary>
    public void OnClickHandBtn(GameObject btn)
    {
        StopCoroutine(InitEquipmentList());
        StartCoroutine(InitEquipmentList());

        
    }
    public void OnClickShoesBtn(GameObject btn)
    {
        ResId = shoesId;
        Cid = shoescId;
        {
            SetItemDesc(shoesId);
        }
    }

    public void OnClickBackBtn(GameObject btn)
    {
        if (!isback)
        {
            SingletonObject<MessageMng>.Instance.SendMessage("ReqEnterScene", "4");
            Debug.Log("back");
            isback = true;
        }
    }
    /// <summary>
    /// Hides the tutorial sprites and button, sets the flag that Init checks so later openings skip
    /// the overlay, and turns the light back on.
    /// </summary>
    public void OnClickTeachBtn(GameObject btn)
    {
        UISprite Sprite_Teach1 = FindSubObject<UISprite>(mTeachSprite1);
        UISprite Sprite_Teach2 = FindSubObject<UISprite>(mTeachSprite2);
        UIButton button_Teach = AddSubObject<UIButton>(mTeachBtn);
        NGUITools.SetActive(Sprite_Teach1.gameObject, false);
        NGUITools.SetActive(Sprite_Teach2.gameObject, false);
        NGUITools.SetActive(button_Teach.gameObject, false);
        TeachManager.mFriendEquipmentTeach = true;
        // The flag is passed by name to TeachManager.WriteConfigFile after being set.
        TeachManager.WriteConfigFile("mFriendEquipmentTeach");
        Light directionalLight = GameObject.Find("Directional light").GetComponent<Light>();
        directionalLight.enabled = true;
    }
    public void OnClickAnimBtn(GameObject btn)
    {
        RoleController.Instance.PlayAnimRand();
    }

    public void OnClickDescBtn(GameObject btn)
    {
        Debug.Log("OnClickDescBtn: " + Cid);
        // Cid goes out as decimal text; it is 0 if nothing has been chosen since InitParts.
        SingletonObject<MessageMng>.Instance.SendMessage("ReqReadConomic", Cid.ToString());
    }

    /// <summary>
    /// Builds two grids with one entry per accessory. The mEquipmentNum grid gets the cid text plus
    /// a UIToggle, and the mEquipmentUIGrid grid gets the name and title text with a click handler.
    /// The two entries share a resId through pointlist and the go name.
    /// </summary>
    private IEnumerator InitEquipmentList()
    {
        UIScrollView centeredObject = FindSubObject<UIScrollView>(mEquipmentScrollView);
        // itemTemplate is the equipment scroll view's own transform; it is the object switched on
        // at the end.
        Transform itemTemplate = FindSubObject<Transform>(mEquipmentScrollView);
        UIGrid grid_teach = FindSubObject<UIGrid>(mEquipmentNum);
        UIGrid grid = FindSubObject<UIGrid>(mEquipmentUIGrid);

        GameObject goNum;
        GameObject go;
        Res _res;
        Dic _NameDic = null;
        Dic _TitleDic = null;
        Dic _DescDic = null;
        // These are declared outside the loop and reset for each item, so an item without a name
        // or description shows none.
        string _Name = string.Empty;
        string _Desc = string.Empty;
        // A list built by an earlier tap is taken down first, so each tap shows one set of labels.
        foreach (Transform child in grid_teach.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in grid.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (int resId in mEquipmentDic.Keys)
        {
            _Name = string.Empty;
            _Desc = string.Empty;
            // Count grid entry: a UILabel showing the accessory's cid.
            goNum = NGUITools.AddChild(grid_teach.gameObject);
            NGUITools.SetActive(goNum, true);
            UILabel label_teach = goNum.AddComponent<UILabel>();
            // The indexer replaces an entry from an earlier build instead of throwing, so
            // pointlist always points at the newest toggle for each resId.
            pointlist[resId] = goNum.AddComponent<UIToggle>().gameObject;
            label_teach.text = mEquipmentDic[resId].ToString();

            go = NGUITools.AddChild(grid.gameObject);
            NGUITools.SetActive(go, true);
            UILabel label = go.AddComponent<UILabel>();
            // The name carries the resId, so the click handler can read back which accessory was
            // tapped.
            go.name = resId.ToString();

            _res = Singleton<TablePool>.Instance.GetDataByKey<Res>(resId); ;
            if (_res != null)
            {

                // The label text is the name, a newline, then the title, e.g. "Name\nTitle"; with
                // only a title row it is just the title, and with neither it is empty.
                if (_res.name > 0)
                {
                    _NameDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(_res.name);
                    _Name = _NameDic.CN;
                    _Name += "\n";
                }
                if (_res.title > 0)
                {
                    _TitleDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(_res.title);
                    _Name += _TitleDic.CN;
                }
                if (_res.desc > 0)
                {
                    _DescDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(_res.desc);
                    _Desc = _DescDic.CN;
                }
            }
            // Each pass overwrites Cid, so after the loop it holds the cid of the last key
            // enumerated; a key missing from the dictionary would set it to 0.
            mEquipmentDic.TryGetValue(resId, out Cid);
            label.text = _Name;
            // The handler reads every value from the tapped object's name, not from loop
            // variables, so each label acts on its own accessory.
            UIEventListener.Get(label.gameObject).onClick = delegate(GameObject centeredObject1)
            {

                // A name that does not parse gives 0, which leads to a table lookup with key 0.
                int dicId = StrParser.ParseDecInt(centeredObject1.name, 0);
                Res res = Singleton<TablePool>.Instance.GetDataByKey<Res>(dicId);
                string Name = string.Empty;
                string Desc = string.Empty;
                Dic NameDic = null;
                Dic TitleDic = null;
                Dic DescDic = null;
                if (res != null)
                {
                    // Cid takes the tapped accessory's cid, so the description buttons ask for
                    // this item.
                    mEquipmentDic.TryGetValue(dicId, out Cid);
                    if (res.name > 0)
                    {
                        NameDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(res.name);
                        Name = NameDic.CN;
                        Name += "\n";
                    }
                    if (res.title > 0)
                    {
                        TitleDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(res.title);
                        Name += TitleDic.CN;
                    }
                    if (res.desc > 0)
                    {
                        DescDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(res.desc);
                        Desc = DescDic.CN;
                    }
                }
                // The tapped label is rewritten with the same name and title text, while the
                // description goes to the shared intro label.
                UILabel label1 = centeredObject1.GetComponent<UILabel>();
                label1.text = Name;
                UILabel label2 = FindSubObject<UILabel>(mIntroDesc);
                label2.text = Desc;
                float x = label2.printedSize.x;
                float y = label2.printedSize.y;

                // The collider matches the printed text size, and its center is offset by half the
                // width right and half the height down. For printed size (200, 80) the center is
                // (100, -40, 0), which covers text that grows right and down from the label's
                // origin.
                label2.gameObject.GetComponent<BoxCollider>().size = label2.printedSize;
                label2.gameObject.GetComponent<BoxCollider>().center = new Vector3(x / 2, -y / 2, 0f);

                Transform scrollView = FindSubObject<Transform>(mScrollView);
                // The scroll view is put back at one fixed local position, so every new text
                // starts from the same place.
                scrollView.transform.localPosition = new Vector3(-324f, 246f, 0f);

                Debug.Log("scroll:" + scrollView.transform.localPosition);
                // Switches on the toggle in the count grid that belongs to this accessory.
                pointlist[dicId].GetComponent<UIToggle>().value = true;
            };
            
            // Each pass overwrites the center target, so the list ends up centered on the last
            // entry built.
            centeredObject.centerOnChild.centeredObject = go;
        }
        // Destroy takes effect only after the current frame's update, so waiting until the end of
        // the frame lets the scroll view appear with just the new entries.
        yield return new WaitForEndOfFrame();
        NGUITools.SetActive(itemTemplate.gameObject, true);
    }

    /// <summary>
    /// Fills the intro title and description for one Res id and hides the accessory list. When the
    /// id has no Res row, the whole intro is hidden and nothing else changes.
    /// </summary>
    public void SetItemDesc(int tblId)
    {

        try
        {
            Debug.Log("DICID:"+tblId);
            Transform item = FindSubObject<Transform>(mIntroObj);
            Res res = Singleton<TablePool>.Instance.GetDataByKey<Res>(tblId);
            if (res == null)//无Dic
            {
                NGUITools.SetActive(item.gameObject, false);
                return;
            }

            NGUITools.SetActive(item.gameObject, true);

            Dic _NameDic = null;
            Dic _TitleDic = null;
            Dic _DescDic = null;
            string _Name = string.Empty;
            string _Desc = string.Empty;
            if (res != null)
            {
                // The name text is looked up by the Res row's own id as a Dic key.
                if (res.id > 0)
                {
                    _NameDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(res.id);
                    _Name = _NameDic.CN;
                    _Name += "\n";
                }
                if (res.cid > 0)
                {
                    // The title key is the text "200" followed by the cid, so cid 7 gives key 2007
                    // and cid 45 gives 20045.
                    _TitleDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(int.Parse("200"+res.cid.ToString()));
                    _Name += _TitleDic.CN;

                }
                if (res.cid > 0)
                {
                    // The description key uses "100" the same way, so cid 7 gives key 1007.
                    _DescDic = Singleton<TablePool>.Instance.GetDataByKey<Dic>(int.Parse("100" + res.cid.ToString()));
                    _Desc = _DescDic.CN;
                }
            }
            UILabel label1 = FindSubObject<UILabel>(mIntroTitle);
            UILabel label2 = FindSubObject<UILabel>(mIntroDesc);

            NGUITools.SetActive(label1.gameObject, true);
            // Showing a single slot's text hides the accessory list and the count grid that the
            // rings tab builds.
            NGUITools.SetActive(FindSubObject<Transform>(mEquipmentScrollView).gameObject, false);
            NGUITools.SetActive(FindSubObject<UIGrid>(mEquipmentNum).gameObject, false);
            label1.text = _Name;
            label2.text = _Desc;
            float x = label2.printedSize.x;
            float y = label2.printedSize.y;
            // Same collider sizing as in the accessory click handler: for printed size (300, 120)
            // the center is (150, -60, 0).
            label2.gameObject.GetComponent<BoxCollider>().size = label2.printedSize;
            label2.gameObject.GetComponent<BoxCollider>().center = new Vector3(x/2, -y/2, 0f);

            Transform scrollView = FindSubObject<Transform>(mScrollView);
            scrollView.transform.localPosition = new Vector3(-324f, 246f, 0f);


            Debug.Log("scroll:" + scrollView.transform.localPosition);
        }
        catch (UnityException e)
        {
            // Only UnityException is caught and logged as fatal; other exceptions leave this
            // method, and the labels keep whatever was set before the throw.
            LogManager.Log(e.ToString(), LogType.Fatal);
        }
    }
}
