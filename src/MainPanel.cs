/*
 * Drives the main screen. Init looks up every child widget by path, wires the button clicks, and
 * hides the teaching and friend bubbles until they are needed. Clicks do one of three things: send
 * named requests through the MessageMng singleton, switch to FigurePanel, or drive the character
 * through RoleController and MainScene. Teaching progress is kept in TeachManager's static flags
 * mMainTeach and mFirstBubble. Init, Show and Hide read these flags, and the teaching handlers set
 * them and persist them with WriteConfigFile. SetTeachLabel and SetFriendbubbleLabel show bubbles
 * that a coroutine hides again ten seconds later.
 */
using UnityEngine;
using LantaVio.Core;
using LantaVio.Message;
using System.Collections;
using System.Collections.Generic;
using cn.sharesdk.unity3d;


public class MainPanel : PanelBase
{
    /// <summary>
    /// Child paths passed to AddSubObject and FindSubObject, relative to this panel. A slash
    /// addresses a nested child: for example, "FriendTalk/Icon" is the Icon under the FriendTalk
    /// button, so it shows and hides together with that button.
    /// </summary>
    const string mDialogBtn = "DialogBtn";
    const string mBookBtn = "BookBtn";
    const string mSettingBtn = "SettingBtn";
    const string mAnimBtn = "AnimBtn";
    const string mSceneBtn = "SceneBtn";
    const string mAllRandomBtn = "RandomBtn";
    const string mTeachBtn = "TeachBtn";
    const string mTeachLabel = "Anchor/TeachLabel";
    //好友气泡按钮
    const string mFriendbubbleBtn = "FriendTalk";
    const string mFriendbubbleLabel = "FriendTalk/FriendLabel";
    const string mIconSprite = "FriendTalk/Icon";//头像
    const string mTipmsgSprite = "DialogBtn/Tipmsg";

    const string mShyBtn = "ShyBtn";
    const string mARTestBtn = "ARButton";
    const string mTalkteach = "TeachBtn/Sprite";
    const string mRedpoint = "TeachBtn/redpoint";

    /// <summary>
    /// Bubbles for the first-run tour. TeachButton closes the six attribute bubbles and reveals
    /// TeachButton2, whose BookTeachSprite2 child finishes the tour in OnClickTeachButton2.
    /// </summary>
    const string mTeachButton = "TeachButton";
    const string mTeachSprite1 = "SettingTeachSprite";
    const string mTeachSprite2 = "AnimTeachSprite";
    const string mTeachSprite3 = "SceneTeachSprite";
    const string mTeachSprite4 = "DialogTeachSprite";
    const string mTeachSprite5 = "BookTeachSprite";
    const string mTeachSprite6 = "RandomTeachSprite";
    //第二次教学按钮
    const string mTeachButton2 = "TeachButton2";
    const string mTeachBookSprite2 = "TeachButton2/BookTeachSprite2";
    public MainPanel()
    {

    }


    /// <summary>
    /// Must run before any handler, Show or Hide, because those only call FindSubObject on the
    /// children registered here with AddSubObject. The results are used without null checks, so
    /// every path listed in the constants must exist under the panel.
    /// </summary>
    public override void Init()
    {
        base.Init();
        
        UIButton dialogBtn = AddSubObject<UIButton>(mDialogBtn);
        UIEventListener.Get(dialogBtn.gameObject).onClick += this.OnClickDialogBtn;

        UIButton allrandomBtn = AddSubObject<UIButton>(mAllRandomBtn);
        UIEventListener.Get(allrandomBtn.gameObject).onClick += this.OnClickRandonBtn;

        UIButton bookbtn = AddSubObject<UIButton>(mBookBtn);
        UIEventListener.Get(bookbtn.gameObject).onClick += this.OnClickBookBtn;

        UILabel teachlabel = AddSubObject<UILabel>(mTeachLabel);
        NGUITools.SetActive(teachlabel.gameObject, false);

        UIButton settingBtn = AddSubObject<UIButton>(mSettingBtn);
        UIEventListener.Get(settingBtn.gameObject).onClick += this.OnClickSettingBtn;

        UIButton animBtn = AddSubObject<UIButton>(mAnimBtn);
        UIEventListener.Get(animBtn.gameObject).onClick += this.OnClickAnimBtn;

        UIButton sceneBtn = AddSubObject<UIButton>(mSceneBtn);
        UIEventListener.Get(sceneBtn.gameObject).onClick += this.OnCLickSceneBtn;

        UIButton shybtn = AddSubObject<UIButton>(mShyBtn);
        UIEventListener.Get(shybtn.gameObject).onClick += this.OnClickShyBtn;


        // The teach button starts hidden. SetTeachLabel, OnClickTeachButton2 and Show reveal it,
        // and HideTeachDialog and Hide hide it again.
        UIButton teachbtn = AddSubObject<UIButton>(mTeachBtn);
        UIEventListener.Get(teachbtn.gameObject).onClick += this.OnClickTeachBtn;
        NGUITools.SetActive(teachbtn.gameObject, false);

        // The friend bubble stays hidden until SetFriendbubbleLabel shows it for a new message.
        UIButton friendbubblebtn = AddSubObject<UIButton>(mFriendbubbleBtn);
        UIEventListener.Get(friendbubblebtn.gameObject).onClick += this.OnClickFriendbuggleBtn;
        NGUITools.SetActive(friendbubblebtn.gameObject, false);

        UIButton arbtn = AddSubObject<UIButton>(mARTestBtn);
        UIEventListener.Get(arbtn.gameObject).onClick += this.OnClickARTestBtn;
        NGUITools.SetActive(arbtn.gameObject, false);

        //气泡文字
        AddSubObject<UILabel>(mFriendbubbleLabel);
        AddSubObject<UITexture>(mIconSprite);
        UISprite tipmsg = AddSubObject<UISprite>(mTipmsgSprite);
        // The unread-message marker on the dialog button stays off until a friend message arrives
        // in SetFriendbubbleLabel.
        tipmsg.enabled = false;

        // 弹出气泡
        UIButton teachclick = AddSubObject<UIButton>(mTeachButton);
        UIEventListener.Get(teachclick.gameObject).onClick += this.OnClickTeachButton;

        // 第二次弹出气泡
        UIButton teachclick2 = AddSubObject<UIButton>(mTeachButton2);
        // Clicks are taken by the BookTeachSprite2 child, not by TeachButton2 itself. The parent
        // stays hidden until OnClickTeachButton shows it.
        UIButton teachBook2 = AddSubObject<UIButton>(mTeachBookSprite2);
        UIEventListener.Get(teachBook2.gameObject).onClick += this.OnClickTeachButton2;
        NGUITools.SetActive(teachclick2.gameObject, false);
        // 各属性气泡
        UISprite teachsp1 = AddSubObject<UISprite>(mTeachSprite1);
        UISprite teachsp2 = AddSubObject<UISprite>(mTeachSprite2);
        UISprite teachsp3 = AddSubObject<UISprite>(mTeachSprite3);
        UISprite teachsp4 = AddSubObject<UISprite>(mTeachSprite4);
        UISprite teachsp5 = AddSubObject<UISprite>(mTeachSprite5);
        UISprite teachsp6 = AddSubObject<UISprite>(mTeachSprite6);

        UISprite talkteach = AddSubObject<UISprite>(mTalkteach);
        NGUITools.SetActive(talkteach.gameObject, false);
        UISprite redpoint = AddSubObject<UISprite>(mRedpoint);
        NGUITools.SetActive(redpoint.gameObject, false);


        // 第一次会根据mainteach设置是否激活按钮
        if (TeachManager.mMainTeach)
        {
            NGUITools.SetActive(teachsp1.gameObject, false);
            NGUITools.SetActive(teachsp2.gameObject, false);
            NGUITools.SetActive(teachsp3.gameObject, false);
            NGUITools.SetActive(teachsp4.gameObject, false);
            NGUITools.SetActive(teachsp5.gameObject, false);
            NGUITools.SetActive(teachsp6.gameObject, false);
            NGUITools.SetActive(teachclick.gameObject, false);
        } else if (!TeachManager.mMainTeach){
            Light directionallight = GameObject.Find("Directional light").GetComponent<Light>();
            directionallight.enabled = false;
        }
    }

    #region 对话按钮方法
    /// <summary>
    /// Asks for the friend list and leaves the unread-message marker, which SetFriendbubbleLabel
    /// turned on, disabled.
    /// </summary>
    public void OnClickDialogBtn(GameObject btn)
    {
        Debug.Log("OnClickDialogBtn");
        UISprite tipmsg = FindSubObject<UISprite>(mTipmsgSprite);
        if ((tipmsg.enabled = true))
        {
            tipmsg.enabled = false;
        }
        SingletonObject<MessageMng>.Instance.SendMessage("ReqFriendsList", string.Empty);
    }
    #endregion

    #region 随机全部按钮方法
    /// <summary>
    /// Plays a random animation only while the MeshRenderer on the object named "jianying" is
    /// disabled. That object must be active in the scene, because its component is used without a
    /// null check.
    /// </summary>
    public void OnClickRandonBtn(GameObject btn)
    {
        GameObject hand = GameObject.Find("jianying");
        MeshRenderer render = hand.GetComponent<MeshRenderer>();
        if (!render.enabled)
        {
            Debug.Log("OnClickAnimBtn");
            RoleController.Instance.PlayAnimRand();
        }
    }
    #endregion

    #region 随机表情动画按钮方法
    /// <summary>
    /// Uses the same renderer guard as OnClickRandonBtn, then plays the shy expression through
    /// RoleController.
    /// </summary>
    public void OnClickShyBtn(GameObject btn)
    {
        GameObject hand = GameObject.Find("jianying");
        MeshRenderer render = hand.GetComponent<MeshRenderer>();
        if (!render.enabled)
        {
            RoleController.Instance.PlayShy();
        }
    }
    #endregion

    #region 查看绘本按钮方法
    public void OnClickBookBtn(GameObject btn)
    {
        Debug.Log("OnClickBookBtn");
        SingletonObject<MessageMng>.Instance.SendMessage("ReqReadCartoon", string.Empty);
    }
    #endregion

    /// <summary>
    /// Switches to FigurePanel. It shows that panel, resets its top buttons, hides this panel and
    /// sets RoleController.Israndon. The other panel is shown before this one is hidden.
    /// </summary>
    public void OnClickSettingBtn(GameObject btn)
    {
        Debug.Log("OnClickSettingBtn");
        Singleton<UIControl>.Instance.GetPanel("FigurePanel").Show(true);
        Singleton<UIControl>.Instance.GetPanel<FigurePanel>("FigurePanel").TopbtnReset();
        Hide(true);
        RoleController.Instance.Israndon = true;
    }

    #region 表情动画按钮方法
    /// <summary>
    /// Ignores the click while MainScene has no body object or that object is inactive. Otherwise
    /// it sends the ReqEnterScene request with "11".
    /// </summary>
    public void OnClickAnimBtn(GameObject btn)
    {
        if ((SceneBase.Instance as MainScene).mBody == null || (SceneBase.Instance as MainScene).mBody.activeSelf == false)
        {
            return;
        }
        SingletonObject<MessageMng>.Instance.SendMessage("ReqEnterScene", "11");
    }
    #endregion

    #region 背景按钮方法
    public void OnCLickSceneBtn(GameObject btn)
    {
        Debug.Log("OnCLickSceneBtn");
        (SceneBase.Instance as MainScene).ChangeBackground();
    }
    #endregion

    #region 教学按钮方法
    /// <summary>
    /// The first click marks the first bubble as seen and writes that flag to the config file. From
    /// then on, Show and Hide keep the teach label and button hidden. Every click, first or not,
    /// then requests teaching mode.
    /// </summary>
    public void OnClickTeachBtn(GameObject btn)
    {
        if (!TeachManager.mFirstBubble)
        {
            TeachManager.mFirstBubble = true;
            TeachManager.WriteConfigFile("mFirstBubble");
        }
        Debug.Log("OnClickTeachBtn");
        SingletonObject<MessageMng>.Instance.SendMessage("ReqTeachMode", string.Empty);
    }
    #endregion

    #region 弹出文字气泡方法
    /// <summary>
    /// Second step of the tour. It hides the six attribute bubbles and the TeachButton that was
    /// clicked, then reveals TeachButton2 for the last step.
    /// </summary>
    public void OnClickTeachButton(GameObject btn)
    {
        // 教学属性气泡按钮
        UISprite teachsp1 = FindSubObject<UISprite>(mTeachSprite1);
        UISprite teachsp2 = FindSubObject<UISprite>(mTeachSprite2);
        UISprite teachsp3 = FindSubObject<UISprite>(mTeachSprite3);
        UISprite teachsp4 = FindSubObject<UISprite>(mTeachSprite4);
        UISprite teachsp5 = FindSubObject<UISprite>(mTeachSprite5);
        UISprite teachsp6 = FindSubObject<UISprite>(mTeachSprite6);

        // 教学文字气泡按钮
        UIButton teachbtn = AddSubObject<UIButton>(mTeachButton);
        // 第二次弹出气泡按钮
        UIButton teachbtn2 = FindSubObject<UIButton>(mTeachButton2);


        NGUITools.SetActive(teachsp1.gameObject, false);
        NGUITools.SetActive(teachsp2.gameObject, false);
        NGUITools.SetActive(teachsp3.gameObject, false);
        NGUITools.SetActive(teachsp4.gameObject, false);
        NGUITools.SetActive(teachsp5.gameObject, false);
        NGUITools.SetActive(teachsp6.gameObject, false);
        NGUITools.SetActive(teachbtn.gameObject, false);
        NGUITools.SetActive(teachbtn2.gameObject, true);
    }
    #endregion

    #region 第二次教学方法
    /// <summary>
    /// Last step of the tour. If the first bubble has not been seen yet, it reveals the teach
    /// button together with its talk sprite and label. It then marks the main tour done and
    /// persists that flag, which changes what Init does on the next run. Finally it turns the scene
    /// light back on, hides TeachButton2 and sends the same ReqReadCartoon request as
    /// OnClickBookBtn.
    /// </summary>
    public void OnClickTeachButton2(GameObject btn)
    {
        if (!TeachManager.mFirstBubble)
        {
            UIButton teachbtn = FindSubObject<UIButton>(mTeachBtn);
            NGUITools.SetActive(teachbtn.gameObject, true);
            UISprite talkteach = FindSubObject<UISprite>(mTalkteach);
            NGUITools.SetActive(talkteach.gameObject, true);
            UILabel teachlabel = FindSubObject<UILabel>(mTeachLabel);
            NGUITools.SetActive(teachlabel.gameObject, true);

        }

        TeachManager.mMainTeach = true;
        TeachManager.WriteConfigFile("mMainTeach");
        Light directionallight = GameObject.Find("Directional light").GetComponent<Light>();
        directionallight.enabled = true;

        UIButton teachbtn2 = FindSubObject<UIButton>(mTeachButton2);
        NGUITools.SetActive(teachbtn2.gameObject, false);

        Debug.Log("OnClickBookBtn");
        SingletonObject<MessageMng>.Instance.SendMessage("ReqReadCartoon", string.Empty);
    }
    #endregion

    #region 教学气泡文字方法
    /// <summary>
    /// Does nothing while the "jianying" renderer is enabled. Otherwise it shows the label and the
    /// teach button, hides the talk sprite and the red point, starts a random animation on
    /// MainScene's body and schedules the ten-second hide.
    /// </summary>
    public void SetTeachLabel(string content)
    {
        GameObject hand = GameObject.Find("jianying");
        MeshRenderer render = hand.GetComponent<MeshRenderer>();
        if (!render.enabled)
        {
            UILabel lable = FindSubObject<UILabel>(mTeachLabel);
            // 文字气泡
            NGUITools.SetActive(lable.gameObject, true);

            // 亲密度气泡
            UIButton tipbtn = FindSubObject<UIButton>(mTeachBtn);
            NGUITools.SetActive(tipbtn.gameObject, true);
            UISprite talk = FindSubObject<UISprite>(mTalkteach);
            NGUITools.SetActive(talk.gameObject, false);
            UISprite redpoint = FindSubObject<UISprite>(mRedpoint);
            NGUITools.SetActive(redpoint.gameObject, false);

            // 主角开始随机动作
            (SceneBase.Instance as MainScene).mBody.GetComponent<RoleController>().PlayAnimRand();
            
            // Long text is cut to 47 characters plus "...". For example, a 60-character message
            // becomes 50 characters.
            if (content.Length > 47)
            {
                content = content.Substring(0, 47);
                content += "...";
            }

            lable.text = content;
            // Unity does not start a coroutine on an inactive object, so the hide timer is started
            // only while the panel is active.
            if (this.gameObject.activeSelf)
            {
                StartCoroutine(HideTeachDialog());
            }
        }
    }
    #endregion

    #region 10秒气泡文字延时消失方法
    /// <summary>
    /// Waits ten seconds, then hides the teach label and the teach button that SetTeachLabel
    /// showed.
    /// </summary>
    public IEnumerator HideTeachDialog()
    {
        yield return new WaitForSeconds(10);
        UILabel lable = FindSubObject<UILabel>(mTeachLabel);
        NGUITools.SetActive(lable.gameObject, false);
        UIButton btn = FindSubObject<UIButton>(mTeachBtn);
        NGUITools.SetActive(btn.gameObject, false);
    }
    #endregion


    #region 重新加载方法
    /// <summary>
    /// On every show, resets MainScene's body to the origin (if it exists) and moves the main
    /// camera to (0, 1, 4.4). If the first bubble has been seen, the teach label and button are
    /// hidden. If it has not been seen but the main tour is done, both are shown. The friend bubble
    /// is always hidden on show.
    /// </summary>
    public override void Show(bool active)
    {
        base.Show(active);

        if ((SceneBase.Instance as MainScene).mBody != null)
        {
            (SceneBase.Instance as MainScene).mBody.transform.position = Vector3.zero;
        }
        Camera.main.transform.position = new Vector3(0, 1.0f, 4.4f);

        if (TeachManager.mFirstBubble)
        {
            UILabel lable = FindSubObject<UILabel>(mTeachLabel);
            NGUITools.SetActive(lable.gameObject, false);
            // 亲密度气泡
            UIButton tipbtn = FindSubObject<UIButton>(mTeachBtn);
            NGUITools.SetActive(tipbtn.gameObject, false);

        }
        else if (!TeachManager.mFirstBubble && TeachManager.mMainTeach)
        {
            UILabel lable = FindSubObject<UILabel>(mTeachLabel);
            NGUITools.SetActive(lable.gameObject, true);
            UIButton tipbtn = FindSubObject<UIButton>(mTeachBtn);
            NGUITools.SetActive(tipbtn.gameObject, true);
        }

        UIButton friendbubblebtn = FindSubObject<UIButton>(mFriendbubbleBtn);
        NGUITools.SetActive(friendbubblebtn.gameObject, false);

    }
    /// <summary>
    /// Hides the panel. If the first bubble has been seen, it also hides the teach label and
    /// button. The friend bubble is hidden in every case, so it does not reappear with the panel
    /// later.
    /// </summary>
    public override void Hide(bool disable)
    {
        base.Hide(disable);
        base.StopCoroutine(HideTeachDialog());
        base.StopCoroutine(HideFriendBubble());
        if (TeachManager.mFirstBubble)
        {
            UILabel lable = FindSubObject<UILabel>(mTeachLabel);
            NGUITools.SetActive(lable.gameObject, false);
            // 亲密度气泡
            UIButton tipbtn = FindSubObject<UIButton>(mTeachBtn);
            NGUITools.SetActive(tipbtn.gameObject, false);
        }

        UIButton friendbubblebtn = FindSubObject<UIButton>(mFriendbubbleBtn);
        NGUITools.SetActive(friendbubblebtn.gameObject, false);
    }
    /// <summary>
    /// Passes the direction flag unchanged to MainScene.PlayTween.
    /// </summary>
    public void Reloadmain(bool forward)
    {
        (SceneBase.Instance as MainScene).PlayTween(forward);
    }
    #endregion

    #region 弹出好用气泡方法
    /// <summary>
    /// Shows the friend bubble with the given icon, turns on the unread marker on the dialog button
    /// and plays the new-message sound. Text over 20 characters is cut to 20 plus "...". For
    /// example, 25 characters become 23.
    /// </summary>
    public void SetFriendbubbleLabel(string content, Texture icon)
    {
        UILabel lable = FindSubObject<UILabel>(mFriendbubbleLabel);
        UITexture texture = FindSubObject<UITexture>(mIconSprite);
        UIButton tipbtn = FindSubObject<UIButton>(mFriendbubbleBtn);
        NGUITools.SetActive(tipbtn.gameObject, true);
        UISprite tipmsg = FindSubObject<UISprite>(mTipmsgSprite);
        tipmsg.enabled = true;

        if (content.Length > 20)
        {
            content = content.Substring(0, 20);
            content += "...";
        }
        lable.text = content;
        texture.mainTexture = icon;
        SoundManager.PlaySoundEffect("Sound/好友新消息");
        // Stopping and restarting the coroutine by name resets the timer. A second message that
        // arrives four seconds after the first keeps the bubble up until ten seconds after the
        // second message.
        if (this.gameObject.activeSelf)
        {
            base.StopCoroutine("HideFriendBubble");
            base.StartCoroutine("HideFriendBubble");
        }
    }
    #endregion

    #region 10秒气泡消失方法
    /// <summary>
    /// Started by name from SetFriendbubbleLabel. After ten seconds it hides the friend bubble.
    /// </summary>
    IEnumerator HideFriendBubble()
    {
        yield return new WaitForSeconds(10);
        UIButton Btn = FindSubObject<UIButton>(mFriendbubbleBtn);
        NGUITools.SetActive(Btn.gameObject, false);
    }
    #endregion

    #region 气泡上的方法
    /// <summary>
    /// Hides the bubble, leaves the unread marker disabled, and sends RepFriendtalkmsg with
    /// MainScene's noweasemobusername as its argument.
    /// </summary>
    public void OnClickFriendbuggleBtn(GameObject btn)
    {
        UIButton tipbtn = FindSubObject<UIButton>(mFriendbubbleBtn);
        NGUITools.SetActive(tipbtn.gameObject, false);

        string shareuid = (SceneBase.Instance as MainScene).noweasemobusername;
        UISprite tipmsg = FindSubObject<UISprite>(mTipmsgSprite);
        if ((tipmsg.enabled = true))
        {
            tipmsg.enabled = false;
        }
        SingletonObject<MessageMng>.Instance.SendMessage("RepFriendtalkmsg", shareuid);
    }
    #endregion

    #region AR方法
    /// <summary>
    /// Hides the AR button itself and does nothing else.
    /// </summary>
    public void OnClickARTestBtn(GameObject btn)
    {
        UIButton Btn = FindSubObject<UIButton>(mARTestBtn);
        NGUITools.SetActive(Btn.gameObject, false);
    }
    #endregion

}
