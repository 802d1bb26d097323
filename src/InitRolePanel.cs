/*
 * Runs the character-creation dressing screen. Show starts a short slide of the role and a
 * countdown, and the countdown then wires the five part buttons (dress, second dress, hair, shoes,
 * rings) and Next. Each part button starts the InitItemList coroutine with a fixed Res id list for
 * the chosen sex; the coroutine rebuilds the Equip grid and downloads two icons per entry.
 * Clicking an entry equips or unequips it on RoleController and updates the static hasClickedDic
 * map and the PlayerPrefs seen-keys, and these two decide each entry's tag. SetItemDesc fills the
 * Intro texts from the Dic table, and the Show button hides the lists so the role can be spun.
 */
using LantaVio;
using LantaVio.Core;
using LantaVio.Message;
using LantaVio.Table;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InitRolePanel : PanelBase
{
    private const string mNextBtn = "NextBtn";

    private const string mPartModule = "Part";

    private const string mDressBtn = "Part/DressBtn";

    private const string mDress2Btn = "Part/Dress2Btn";

    private const string mHairBtn = "Part/HairBtn";

    private const string mShoesBtn = "Part/ShoesBtn";

    private const string mRingsBtn = "Part/RingsBtn";

    private const string mAnimBtn = "Part/AnimBtn";

    private const string mBgBtn = "Part/BgBtn";

    private const string mEquipModule = "Equip";

    private const string mEquipList = "Equip/List/UIGrid";

    private const string mIntroModule = "Intro";

    private const string mIntroTitle = "Intro/Title";

    private const string mIntroText = "Intro/Scroll View/Label";

    private const string mScrollView = "Intro/Scroll View";

    private const string mDescBtn = "Intro/DescBtn";

    private const string mTitleBtn = "Intro/TitleBtn";

    private const string mPriceBtn = "Intro/PriceBtn";

    private const string mShowBtn = "ShowBtn";

    private const string mSpinBtn = "SpinBtn";

    /// <summary>
    /// True while the lists are hidden and the role can be spun; OnClickShowBtn sets it and
    /// ResetShowStatus clears it.
    /// </summary>
    private bool bShow;

    private const string mTeachButton = "TeachButton";

    private const string mTeachSprite1 = "Part/TeachTexture";

    /// <summary>
    /// Countdown in ticks of TimeTickcount; every click handler except OnClickDescBtn returns early
    /// while it is above zero.
    /// </summary>
    private int activeTime;

    /// <summary>
    /// Res id of the last entry equipped through OnClickItemBtn, or -1 after an unequip;
    /// OnClickDescBtn only sends a request when it is positive.
    /// </summary>
    public int ResId = -1;

    private List<Transform> EquippedList = new List<Transform>();

    /// <summary>
    /// Maps part type to the equipped Res id, 0 meaning none. Static, so it outlives this panel.
    /// </summary>
    public static Dictionary<int, int> hasClickedDic = new Dictionary<int, int>();


	public override void Init()
	{
		base.Init();
		// Any exception here is logged as Fatal and the rest of the setup is skipped.
		try
		{
			Transform transform = base.AddSubObject<Transform>("Part");
			Transform transform2 = base.AddSubObject<Transform>("Equip");
            UIGrid uIGrid = base.AddSubObject<UIGrid>("Equip/List/UIGrid");
			// Equip and Intro stay hidden until a part button opens a list.
			NGUITools.SetActive(transform2.gameObject, false);
			Transform transform3 = base.AddSubObject<Transform>("Intro");
			UILabel uiLabel = base.AddSubObject<UILabel>("Intro/Scroll View/Label");
			UILabel uiLabel2 = base.AddSubObject<UILabel>("Intro/Title");
			NGUITools.SetActive(transform3.gameObject, false);
			UIWidget uIWidget = base.AddSubObject<UIWidget>("ShowBtn");
			// The Show button is wired at once, while the part buttons are only wired later in
			// TimeTickcount.
			UIEventListener.Get(uIWidget.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickShowBtn);
			UIWidget uIWidget2 = base.AddSubObject<UIWidget>("Intro/TitleBtn");
			UIWidget uIWidget3 = base.AddSubObject<UIWidget>("Intro/DescBtn");
			UIWidget uIWidget4 = base.AddSubObject<UIWidget>("Intro/PriceBtn");
			UIEventListener.Get(uIWidget2.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickDescBtn);
			UIEventListener.Get(uIWidget3.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickDescBtn);
			UIEventListener.Get(uIWidget4.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickDescBtn);
			Transform transform4 = base.AddSubObject<Transform>("Intro/Scroll View");
            // Wipes every PlayerPrefs key, so no item counts as seen when the panel starts; only
            // the default hair id is marked just below.
            PlayerPrefs.DeleteAll();
			SpinWithMouse spinWithMouse = base.AddSubObject<SpinWithMouse>("SpinBtn");
			// Part type 14 is pre-filled with the default hair for each sex (90 or 134), which
			// matches the first id in InitHairList; a new role starts with nothing else picked.
			hasClickedDic.Clear();
			if (((LoginScene)SceneBase.Instance).sex == 1)
			{
				hasClickedDic[14] = 90;
				PlayerPrefs.SetInt("90", 1);
			}
			else
			{
				hasClickedDic[14] = 134;
				PlayerPrefs.SetInt("134", 1);
			}
			UIButton uiButton = base.AddSubObject<UIButton>("TeachButton");
			UIEventListener.Get(uiButton.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickTeachButton);
			UITexture uiTexture = base.AddSubObject<UITexture>("Part/TeachTexture");
			// The teaching overlay and its button are only kept when the change-cloth teaching has
			// not yet been completed.
			if (TeachManager.mChangeClothTeach)
			{
				NGUITools.SetActive(uiTexture.gameObject, false);
				NGUITools.SetActive(uiButton.gameObject, false);
			}
		}
		catch (Exception ex)
		{
			LogManager.Log(ex.ToString(), LogType.Fatal);
		}
	}

	public override void Show(bool active)
	{
		base.Show(active);
		// Hides the teaching overlay again on each show once the teaching has been completed.
		if (TeachManager.mChangeClothTeach)
		{
			UIButton uiButton = base.AddSubObject<UIButton>("TeachButton");
            UITexture uiTexture = base.AddSubObject<UITexture>("Part/TeachTexture");
			NGUITools.SetActive(uiTexture.gameObject, false);
			NGUITools.SetActive(uiButton.gameObject, false);
		}
		// The scene light is switched off while the teaching overlay is still up;
		// OnClickTeachButton switches it back on.
		if (!TeachManager.mChangeClothTeach)
		{
			Light component = GameObject.Find("Light").GetComponent<Light>();
			if (component != null)
			{
				component.enabled = false;
			}
		}
		// With a first tick at 0.5 s and one per second after that, activeTime goes 2→1 at 0.5 s
		// and 1→0 at 1.5 s, and the buttons are wired at 2.5 s.
		this.activeTime = 2;
        base.InvokeRepeating("TimeTickcount", 0.5f, 1f);
		// Slides the role to x = 0.1 over 2 s; TimeTickcount later removes this tween and sets the
		// same position directly.
		TweenPosition tweenPosition = RoleController.Instance.gameObject.AddComponent<TweenPosition>();
        tweenPosition.to = Vector3.right * 0.1f;
		tweenPosition.duration = 2f;
		tweenPosition.PlayForward();
	}

	private void TimeTickcount()
	{
		if (this.activeTime > 0)
		{
			this.activeTime--;
			return;
		}
		// Runs once, on the first tick after activeTime reaches zero; CancelInvoke below stops
		// further ticks.
		TweenPosition component = RoleController.Instance.gameObject.GetComponent<TweenPosition>();
		if (component != null)
		{
			UnityEngine.Object.DestroyImmediate(component);
            RoleController.Instance.transform.position = Vector3.right * 0.1f;
		}
        base.CancelInvoke("TimeTickcount");
        Transform transform = base.FindSubObject<Transform>("Part");
		// Each fade tween under Part is swapped for a UIButton, which ends the intro fade and
		// makes those children clickable.
		TweenAlpha[] componentsInChildren = transform.GetComponentsInChildren<TweenAlpha>();
		TweenAlpha[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			TweenAlpha tweenAlpha = array[i];
			GameObject gameObject = tweenAlpha.gameObject;
			UnityEngine.Object.DestroyImmediate(tweenAlpha);
			gameObject.AddComponent<UIButton>();
		}
		this.activeTime = 0;
        // The same three steps repeat for each part button: attach its click handler, enable its
        // toggle and show its child "Sprite".
        UIButton uIButton = base.AddSubObject<UIButton>("Part/DressBtn");
		if (null != uIButton)
		{
			UIEventListener.Get(uIButton.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickDressBtn);
		}
		uIButton.GetComponent<UIToggle>().enabled = true;
		uIButton.transform.FindChild("Sprite").gameObject.SetActive(true);
		UIButton uIButton2 = base.AddSubObject<UIButton>("Part/Dress2Btn");
		if (null != uIButton2)
		{
			UIEventListener.Get(uIButton2.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickDress2Btn);
		}
		uIButton2.GetComponent<UIToggle>().enabled = true;
		uIButton2.transform.FindChild("Sprite").gameObject.SetActive(true);
		UIButton uIButton3 = base.AddSubObject<UIButton>("Part/HairBtn");
		if (null != uIButton3)
		{
			UIEventListener.Get(uIButton3.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickHairBtn);
		}
		uIButton3.GetComponent<UIToggle>().enabled = true;
		uIButton3.transform.FindChild("Sprite").gameObject.SetActive(true);
		UIButton uIButton4 = base.AddSubObject<UIButton>("Part/ShoesBtn");
		if (null != uIButton4)
		{
			UIEventListener.Get(uIButton4.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickShoesBtn);
		}
		uIButton4.GetComponent<UIToggle>().enabled = true;
		uIButton4.transform.FindChild("Sprite").gameObject.SetActive(true);
		UIButton uIButton5 = base.AddSubObject<UIButton>("Part/RingsBtn");
		if (null != uIButton5)
		{
			UIEventListener.Get(uIButton5.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickRingsBtn);
		}
		uIButton5.GetComponent<UIToggle>().enabled = true;
		uIButton5.transform.FindChild("Sprite").gameObject.SetActive(true);
		UIButton uIButton6 = base.AddSubObject<UIButton>("NextBtn");
		if (null != uIButton6)
		{
			// Next loses its fade tween before its click handler is attached.
			TweenAlpha component2 = uIButton6.transform.GetComponent<TweenAlpha>();
			UnityEngine.Object.DestroyImmediate(component2);
			UIEventListener.Get(uIButton6.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickNextBtn);
		}
		SpinWithMouse spinWithMouse = FindSubObject<SpinWithMouse>("SpinBtn");
		// Dragging on the spin area from now on turns the role.
		spinWithMouse.target = RoleController.Instance.transform;
	}

	/// <summary>
	/// Rebuilds the Equip grid for one part list, one entry per id. It yields once per icon
	/// download and once per entry, so callers stop the previous run with StopAllCoroutines before
	/// starting a new one.
	/// </summary>
	private IEnumerator InitItemList(string partName, int[] id)
	{
		Transform introModule = FindSubObject<Transform>("Intro");
		NGUITools.SetActive(introModule.gameObject, true);
		Transform equipModule = FindSubObject<Transform>("Equip");
		// Only the first opening of the Equip list plays the scene tween; switching between lists
		// while it is open does not.
		if (!equipModule.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(equipModule.gameObject, true);
			((LoginScene)SceneBase.Instance).PlayTween(true);
		}
		// "Item".ToLower() gives the file name "item" under persistentDataPath. Unload(false)
		// frees the bundle but keeps the loaded prefab usable.
		string path = Application.persistentDataPath + "/" + "Item".ToLower();
        AssetBundle assetbundle = AssetBundle.LoadFromFile(path);
        GameObject prefab = assetbundle.LoadAsset("Item") as GameObject;
		assetbundle.Unload(false);
		UIGrid grid = FindSubObject<UIGrid>("Equip/List/UIGrid");
		if (null != prefab && null != grid)
		{
			// Removes every old entry but keeps the grid object itself; Destroy takes effect at
			// the end of the frame.
			Transform[] componentsInChildren = grid.GetComponentsInChildren<Transform>();
			Transform[] array = componentsInChildren;
			for (int j = 0; j < array.Length; j++)
			{
				Transform transform = array[j];
				if (!transform.Equals(grid.transform))
				{
					UnityEngine.Object.Destroy(transform.gameObject);
				}
			}
			GameObject firstobj = null;
			Transform focus = null;
            for (int i = 0; i < id.Length; i++)
            {
                GameObject go = NGUITools.AddChild(grid.gameObject, prefab);
                UnityEngine.Object @object = go;
                // The name is the part, the two-digit index and the id, for example "hair_00_90";
                // OnClickItemBtn splits on '_' and parses the third piece as the Res id.
                @object.name = partName + "_" + i.ToString("D02") + "_" + id[i];

                Debug.Log(@object.name);
                if (i == 0)
                {
                    firstobj = go;
                }
                Res tbl = TablePool.Instance.GetDataByKey<Res>(id[i]);
                UITexture icon = go.transform.FindChild("Icon").GetComponent<UITexture>();
                UITexture icon2 = go.transform.FindChild("Icon2").GetComponent<UITexture>();
                go.GetComponent<Progress>().thisid = tbl.path;
                // Until an entry is shown as equipped, Icon is hidden and Icon2 is shown.
                icon.enabled = false;
                icon2.enabled = true;
                string iconPath = "Res/Icon/";
                string url = BundleManager.HttpPath + iconPath + tbl.icon;
                WWW www = WWW.LoadFromCacheOrDownload(url, tbl.version);
                yield return www;
                // When a download fails, the entry stays in the grid but gets no tag state, no
                // reposition and no click handler.
                if (!string.IsNullOrEmpty(www.error))
                {
                    continue;
                }
                icon.mainTexture = (www.assetBundle.LoadAsset(tbl.icon) as Texture);
                www.assetBundle.Unload(false);
                Resources.UnloadUnusedAssets();
                url = BundleManager.HttpPath + iconPath + tbl.icon2;
                www = WWW.LoadFromCacheOrDownload(url, tbl.version);
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    continue;
                }
                icon2.mainTexture = (www.assetBundle.LoadAsset(tbl.icon2) as Texture);
                www.assetBundle.Unload(false);
                Resources.UnloadUnusedAssets();
                Debug.Log(id[i] + " use icon: " + tbl.icon2);
                UISprite tag = go.transform.FindChild("Tag").GetComponent<UISprite>();
                // An id held as any value in hasClickedDic is shown as equipped and gets focus and
                // the description. An id already stored in PlayerPrefs has no tag, and any other
                // id gets the "N标记" tag.
                if (InitRolePanel.hasClickedDic.ContainsValue(tbl.id))
                {
                    tag.enabled = true;
                    tag.spriteName = "已装备标记";
                    icon.enabled = true;
                    icon2.enabled = false;
                    focus = go.transform;
                    this.SetItemDesc(tbl.id);
                }
                else if (PlayerPrefs.HasKey(tbl.id.ToString()))
                {
                    tag.enabled = false;
                }
                else
                {
                    tag.enabled = true;
                    tag.spriteName = "N标记";
                }
                grid.repositionNow = true;
                UIEventListener.Get(go).onClick += new UIEventListener.VoidDelegate(this.OnClickItemBtn);
                yield return new WaitForEndOfFrame();
            }
            // Centers on the last equipped entry found, or on the first entry when none is
            // equipped.
            UICenterOnChild center = grid.GetComponent<UICenterOnChild>();
            if (focus != null)
            {
                center.CenterOn(focus);
            }
            else
            {
                center.CenterOn(firstobj.transform);
            }
        }
    }

	private void InitHairList()
	{
        // Stops any list still loading so that two runs don't fill the same grid. The first hair
        // id per sex (90 or 134) matches the default placed in hasClickedDic by Init.
        base.StopAllCoroutines();
		if (((LoginScene)SceneBase.Instance).sex == 1)
		{
			int[] id = new int[]
			{
				90,
				79
			};
            base.StartCoroutine(this.InitItemList("hair", id));
		}
		else
		{
			int[] id2 = new int[]
			{
				134,
				127
			};
            base.StartCoroutine(this.InitItemList("hair", id2));
		}
	}

	private void InitDressList()
	{
        base.StopAllCoroutines();
		if (((LoginScene)SceneBase.Instance).sex == 1)
		{
			int[] id = new int[]
			{
				92,
				78
			};
            // Both dress lists use the "cloth" prefix, so their entries differ only in index and
            // id.
            base.StartCoroutine(this.InitItemList("cloth", id));
		}
		else
		{
			int[] id2 = new int[]
			{
				129,
				131
			};
            base.StartCoroutine(this.InitItemList("cloth", id2));
		}
	}

	private void InitDress2List()
	{
        base.StopAllCoroutines();
		if (((LoginScene)SceneBase.Instance).sex == 1)
		{
			int[] id = new int[]
			{
				80
			};
            base.StartCoroutine(this.InitItemList("cloth", id));
		}
		else
		{
			int[] id2 = new int[]
			{
				126,
				132
			};
            base.StartCoroutine(this.InitItemList("cloth", id2));
		}
	}

	private void InitShoesList()
	{
        base.StopAllCoroutines();
		if (((LoginScene)SceneBase.Instance).sex == 1)
		{
			int[] id = new int[]
			{
				91,
				82
			};
            base.StartCoroutine(this.InitItemList("shoes", id));
		}
		else
		{
			int[] id2 = new int[]
			{
				128,
				133
			};
            base.StartCoroutine(this.InitItemList("shoes", id2));
		}
	}

	private void InitRingsList()
	{
        base.StopAllCoroutines();
		if (((LoginScene)SceneBase.Instance).sex == 1)
		{
			int[] id = new int[]
			{
				89,
				81
			};
            base.StartCoroutine(this.InitItemList("rings", id));
		}
		else
		{
			int[] id2 = new int[]
			{
				111
			};
            base.StartCoroutine(this.InitItemList("rings", id2));
		}
	}

    public void OnClickNextBtn(GameObject btn)
	{
		// Hides this panel and lets LoginScene check whether the role has been created.
		Hide(true);
		((LoginScene)SceneBase.Instance).CheckRoleCreated();
	}

    public void OnClickHairBtn(GameObject btn)
    {
        // Each part button is ignored until the countdown ends; it then rebuilds its list and
        // leaves show mode.
        if (this.activeTime > 0)
        {
            return;
        }
        this.InitHairList();
        this.ResetShowStatus();
    }

    public void OnClickDressBtn(GameObject btn)
    {
        if (this.activeTime > 0)
        {
            return;
        }
        this.InitDressList();
        this.ResetShowStatus();
    }

    public void OnClickDress2Btn(GameObject btn)
    {
        if (this.activeTime > 0)
        {
            return;
        }
        this.InitDress2List();
        this.ResetShowStatus();
    }

    public void OnClickShoesBtn(GameObject btn)
    {
        if (this.activeTime > 0)
        {
            return;
        }
        this.InitShoesList();
        this.ResetShowStatus();
    }

    public void OnClickRingsBtn(GameObject btn)
    {
        if (this.activeTime > 0)
        {
            return;
        }
        this.InitRingsList();
        this.ResetShowStatus();
    }

    public void OnClickTeachButton(UnityEngine.GameObject btn)
	{
		UITexture uiTexture = FindSubObject<UITexture>("Part/TeachTexture");
		UIButton uiButton = AddSubObject<UIButton>("TeachButton");
		NGUITools.SetActive(uiTexture.gameObject, false);
		NGUITools.SetActive(uiButton.gameObject, false);
		// Marks the change-cloth teaching as done and writes it to the config file, so later Init
		// and Show calls hide the overlay.
		TeachManager.mChangeClothTeach = true;
		TeachManager.WriteConfigFile("mChangeClothTeach");
		Light component = GameObject.Find("Light").GetComponent<Light>();
		if (component != null)
		{
			component.enabled = true;
		}
	}

	private void ResetShowStatus()
	{
		// Returns to list mode: the Show button is visible again and the spin area is disabled.
		bShow = false;
		UIWidget uiWidget = FindSubObject<UIWidget>("ShowBtn");
		NGUITools.SetActive(uiWidget.gameObject, true);
		SpinWithMouse spinWithMouse = FindSubObject<SpinWithMouse>("SpinBtn");
		NGUITools.SetActive(spinWithMouse.gameObject, false);
	}

	public void OnClickItemBtn(GameObject btn)
	{
		if (this.activeTime > 0)
		{
			return;
		}
		UnityEngine.Debug.Log("OnClickItemBtn!!!!!!!!");
		try
		{
			string[] array = btn.name.Split(new char[]
			{
				'_'
			});
			string value = array[0];
			// The Res id comes from the entry name built in InitItemList. Clicking marks the id as
			// seen in PlayerPrefs whether it ends up equipped or not.
			int num = int.Parse(array[2]);
			Res dataByKey = TablePool.Instance.GetDataByKey<Res>(num);
			PlayerPrefs.SetInt(num.ToString(), 1);
			// A second click on an equipped entry unequips it by setting its part type to 0 and
			// unloading the part. Part type 14 can't be emptied this way, so a hair stays on until
			// another one replaces it.
			if (InitRolePanel.hasClickedDic.ContainsValue(num))
			{
				if (dataByKey.partType == 14)
				{
					return;
				}
				InitRolePanel.hasClickedDic[dataByKey.partType] = 0;
				RoleController.Instance.UnLoadPart(num, dataByKey.partType);
				UISprite component = btn.transform.FindChild("Tag").GetComponent<UISprite>();
				UITexture component2 = btn.transform.FindChild("Icon").GetComponent<UITexture>();
				UITexture component3 = btn.transform.FindChild("Icon2").GetComponent<UITexture>();
				component.enabled = false;
				component2.enabled = false;
				component3.enabled = true;
				ResId = -1;
			}
			else
			{
				UISprite uiSprite = btn.transform.Find("Sprite").GetComponent<UISprite>();
				// The part is only loaded while the entry's Sprite is disabled; the sprite itself
				// is passed to LoadPart.
				if (!uiSprite.enabled)
				{
					RoleController.Instance.LoadPart(dataByKey.path, num, dataByKey.partType, dataByKey.meshName, dataByKey.parts, uiSprite, 2);
				}
				RoleController.Instance.PlayAnimRand();
				this.SetItemDesc(num);
				// Clears the equipped look from every entry in the grid before the new state is
				// applied.
				foreach (Transform transform in btn.transform.parent)
				{
					UISprite component4 = transform.FindChild("Tag").GetComponent<UISprite>();
					UITexture component5 = transform.FindChild("Icon").GetComponent<UITexture>();
					UITexture component6 = transform.FindChild("Icon2").GetComponent<UITexture>();
					if (null != component4 && component4.enabled && component4.spriteName == "已装备标记")
					{
						component4.enabled = false;
						component5.enabled = false;
						component6.enabled = true;
					}
				}
				// Part types that the new part displaces are reset to 0, but only if they already
				// have a key. For example, if this part displaces type 14 and type 14 holds 90,
				// that key becomes 0 and 90 loses its equipped tag below.
				int[] destoryPart = AvatarUtils.GetDestoryPart(dataByKey.partType);
				if (destoryPart != null && destoryPart.Length > 0)
				{
					int[] array3 = destoryPart;
					for (int j = 0; j < array3.Length; j++)
					{
						int key = array3[j];
						if (InitRolePanel.hasClickedDic.ContainsKey(key))
						{
							InitRolePanel.hasClickedDic[key] = 0;
						}
					}
				}
				InitRolePanel.hasClickedDic[dataByKey.partType] = num;
				ResId = num;
				// Re-tags all entries with the same three-way rule as InitItemList, so the old
				// entry of this part type falls back to no tag or "N标记".
				foreach (Transform transform in btn.transform.parent)
				{
					string[] array5 = transform.name.Split(new char[]
					{
						'_'
					});
					string value2 = array5[0];
					int num2 = int.Parse(array5[2]);
					UISprite component7 = transform.FindChild("Tag").GetComponent<UISprite>();
					UITexture component8 = transform.FindChild("Icon").GetComponent<UITexture>();
					UITexture component9 = transform.FindChild("Icon2").GetComponent<UITexture>();
					if (InitRolePanel.hasClickedDic.ContainsValue(num2))
					{
						if (null != component7)
						{
							component7.enabled = true;
							component7.spriteName = "已装备标记";
							component8.enabled = true;
							component9.enabled = false;
						}
					}
					else if (PlayerPrefs.HasKey(num2.ToString()))
					{
						component7.enabled = false;
					}
					else
					{
						component7.enabled = true;
						component7.spriteName = "N标记";
					}
				}
			}
		}
		catch (Exception ex)
		{
			LogManager.Log(ex.ToString(), LogType.Error);
		}
	}

	public void OnClickShowBtn(GameObject btn)
	{
		if (this.activeTime > 0)
		{
			return;
		}
		// Only switches into show mode; a second click does nothing until ResetShowStatus runs.
		if (!this.bShow)
		{
			Transform transform = FindSubObject<Transform>("Equip");
			NGUITools.SetActive(transform.gameObject, false);
			Transform transform2 = FindSubObject<Transform>("Intro");
			NGUITools.SetActive(transform2.gameObject, false);
			((LoginScene)SceneBase.Instance).PlayTween(false);
			this.bShow = true;
			UIButton uiButton = FindSubObject<UIButton>("Part/DressBtn");
			if (null != uiButton)
			{
				// Turns all five part toggles off, so no part tab looks selected while the lists
				// are hidden.
				uiButton.transform.GetComponent<UIToggle>().Set(false);
			}
			UIButton uiButton2 = FindSubObject<UIButton>("Part/Dress2Btn");
			if (null != uiButton2)
			{
				uiButton2.transform.GetComponent<UIToggle>().Set(false);
			}
			UIButton uiButton3 = FindSubObject<UIButton>("Part/HairBtn");
			if (null != uiButton3)
			{
				uiButton3.transform.GetComponent<UIToggle>().Set(false);
			}
			UIButton uiButton4 = FindSubObject<UIButton>("Part/ShoesBtn");
			if (null != uiButton4)
			{
				uiButton4.transform.GetComponent<UIToggle>().Set(false);
			}
			UIButton uiButton5 = FindSubObject<UIButton>("Part/RingsBtn");
			if (null != uiButton5)
			{
				uiButton5.transform.GetComponent<UIToggle>().Set(false);
			}
			UIWidget uiWidget = FindSubObject<UIWidget>("ShowBtn");
			NGUITools.SetActive(uiWidget.gameObject, false);
			SpinWithMouse spinWithMouse = FindSubObject<SpinWithMouse>("SpinBtn");
			NGUITools.SetActive(spinWithMouse.gameObject, true);
		}
	}

	/// <summary>
	/// Shared by the title, description and price buttons of Intro, and not gated by activeTime.
	/// </summary>
	public void OnClickDescBtn(GameObject btn)
	{
		UnityEngine.Debug.Log("OnClickDescBtn: " + ResId);
		if (ResId > 0)
		{
			SingletonObject<MessageMng>.Instance.SendMessage("ReqReadConomic", ResId.ToString());
		}
	}

	public void SetItemDesc(int tblId)
	{
		try
		{
			Transform transform = FindSubObject<Transform>("Intro");
			Res dataByKey = TablePool.Instance.GetDataByKey<Res>(tblId);
			if (dataByKey == null)
			{
				NGUITools.SetActive(transform.gameObject, false);
			}
			else
			{
				NGUITools.SetActive(transform.gameObject, true);
				Dic dataByKey2 = null;
				Dic dataByKey3 = null;
				Dic dataByKey4 = null;
				string text = string.Empty;
				string text2 = string.Empty;
				// The title label gets the name text, a line break, then the title text, and the
				// body gets the description text. A field that is zero or less adds nothing, so a
				// Res with no name has no line break.
				if (dataByKey.name > 0)
				{
					dataByKey2 = TablePool.Instance.GetDataByKey<Dic>(dataByKey.name);
					text = dataByKey2.CN;
					text += "\n";
				}
				if (dataByKey.title > 0)
				{
					dataByKey3 = TablePool.Instance.GetDataByKey<Dic>(int.Parse(dataByKey.title.ToString()));
					text += dataByKey3.CN;
				}
				if (dataByKey.desc > 0)
				{
					dataByKey4 = TablePool.Instance.GetDataByKey<Dic>(int.Parse(dataByKey.desc.ToString()));
					text2 = dataByKey4.CN;
				}
				UILabel uiLabel = FindSubObject<UILabel>("Intro/Title");
				UILabel uiLabel2 = FindSubObject<UILabel>("Intro/Scroll View/Label");
				uiLabel.text = text;
				uiLabel2.text = text2;
				float x = uiLabel2.printedSize.x;
				float y = uiLabel2.printedSize.y;
				// Sizes the collider to the printed text and centers it half a width right and
				// half a height down from the label origin. The scroll view is then put back at a
				// fixed position so new text starts at the top.
				uiLabel2.gameObject.GetComponent<BoxCollider>().size = uiLabel2.printedSize;
				uiLabel2.gameObject.GetComponent<BoxCollider>().center = new Vector3(x / 2f, -y / 2f, 0f);
				Transform transform2 = FindSubObject<Transform>("Intro/Scroll View");
				transform2.transform.localPosition = new Vector3(-324f, 246f, 0f);
			}
		}
		catch (UnityException ex)
		{
			LogManager.Log(ex.ToString(), LogType.Fatal);
		}
	}
}
