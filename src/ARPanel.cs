/*
 * Sets up the AR panel's two buttons and handles their clicks: the dialog button feeds a fixed
 * scene-entry message into MessageMng as if it had arrived, and the setting button only logs.
 */
using UnityEngine;
using LantaVio.Core;

/// <summary>
/// AR界面
/// </summary>
public class ARPanel : PanelBase
{
    private const string mDialogBtn = "DialogBtn";
    private const string mSettingBtn = "SettingBtn";
    public ARPanel() : base()
    { }
    public override void Init()
    {
        
        base.Init();

        UIButton button = AddSubObject<UIButton>(mDialogBtn);
        UIEventListener.Get(button.gameObject).onClick += OnClickDialogBtn;

         button = AddSubObject<UIButton>(mSettingBtn);
        UIEventListener.Get(button.gameObject).onClick += OnClickSettingBtn;



    }



    /// <summary>
    /// 点击打开对话框按钮
    /// </summary>
    /// <param name="btn"></param>
    public void OnClickDialogBtn(GameObject btn)
    {
        UnityEngine.Debug.Log("OnClickDialogBtn");

        // The JSON goes through the same receive path as incoming messages, so whatever MessageMng
        // does for RepEnterScene runs here.
        SingletonObject<LantaVio.Message.MessageMng>.Instance.OnMessageRecieved("{\"RepEnterScene\": {\"sceneId\":4}}");
    }


    /// <summary>
    /// 点击设置按钮
    /// </summary>
    /// <param name="btn"></param>
    public void OnClickSettingBtn(GameObject btn)
    {
        UnityEngine.Debug.Log("OnClickSettingBtn");
    }


}
