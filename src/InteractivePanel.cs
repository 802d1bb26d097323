/*
 * Wires the six buttons of the interactive panel. Four of them send a named request through
 * MessageMng with an empty payload, the animation button plays a random role animation, and the
 * scene button only logs.
 */
using LantaVio.Core;
using LantaVio.Message;
using UnityEngine;

public class InteractivePanel : PanelBase
{
    private const string mDialogBtn = "DialogBtn";

    private const string mBookBtn = "BookBtn";

    private const string mSettingBtn = "SettingBtn";

    private const string mAnimBtn = "AnimBtn";

    private const string mSceneBtn = "SceneBtn";

    private const string mTeachBtn = "TeachBtn";


	/// <summary>
	/// Each handler is added with +=, so calling Init again would attach every handler a second
	/// time.
	/// </summary>
	public override void Init()
	{
		base.Init();
		UIButton uIButton = base.AddSubObject<UIButton>("DialogBtn");
		UIEventListener.Get(uIButton.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickDialogBtn);
		UIButton uIButton2 = base.AddSubObject<UIButton>("BookBtn");
		UIEventListener.Get(uIButton2.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickBookBtn);
		UIButton uIButton3 = base.AddSubObject<UIButton>("SettingBtn");
		UIEventListener.Get(uIButton3.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickSettingBtn);
		UIButton uIButton4 = base.AddSubObject<UIButton>("AnimBtn");
		UIEventListener.Get(uIButton4.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickAnimBtn);
		UIButton uIButton5 = base.AddSubObject<UIButton>("SceneBtn");
		UIEventListener.Get(uIButton5.gameObject).onClick += new UIEventListener.VoidDelegate(OnCLickSceneBtn);
		UIButton uIButton6 = base.AddSubObject<UIButton>("TeachBtn");
		UIEventListener.Get(uIButton6.gameObject).onClick += new UIEventListener.VoidDelegate(OnClickTeachBtn);
	}

    public void OnClickDialogBtn(GameObject btn)
    {
        UnityEngine.Debug.Log("OnClickDialogBtn");
        SingletonObject<MessageMng>.Instance.SendMessage("ReqFriendsList", string.Empty);
    }

    public void OnClickBookBtn(GameObject btn)
    {
        UnityEngine.Debug.Log("OnClickBookBtn");
        SingletonObject<MessageMng>.Instance.SendMessage("ReqReadCartoon", string.Empty);
    }

    public void OnClickSettingBtn(GameObject btn)
	{
		UnityEngine.Debug.Log("OnClickSettingBtn");
        SingletonObject<MessageMng>.Instance.SendMessage("ReqUserCenter", string.Empty);
	}

    public void OnClickAnimBtn(GameObject btn)
    {
        UnityEngine.Debug.Log("OnClickAnimBtn");
        // Acts on the role directly instead of sending a request through MessageMng.
        RoleController.Instance.PlayAnimRand();
    }

    public void OnCLickSceneBtn(GameObject btn)
    {
        // Logs the click and does nothing else.
        UnityEngine.Debug.Log("OnCLickSceneBtn");
    }
    public void OnClickTeachBtn(GameObject btn)
    {
        UnityEngine.Debug.Log("OnClickTeachBtn");
        SingletonObject<MessageMng>.Instance.SendMessage("ReqTeachMode", string.Empty);
    }
}
