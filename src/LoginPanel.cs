/*
 * Sets up the login panel. After the base initialisation, it looks up the NewGame and LoadGame
 * child buttons and routes clicks on each button that is found to the matching click handler.
 */
using UnityEngine;
using LantaVio.Core;


public class LoginPanel : PanelBase
{

    const string mNewgameBtn = "NewGame";
    const string mLoadgameBtn = "LoadGame";


    public LoginPanel()
    {

    }

    public override void Init()
    {
        base.Init();


        // A missing child only skips its own handler wiring, so the panel still finishes
        // initialising.
        UIButton newBtn = AddSubObject<UIButton>(mNewgameBtn);
        if (null != newBtn)
        {
            UIEventListener.Get(newBtn.gameObject).onClick += this.OnClickNewGameBtn;
        }

        UIButton loadBtn = AddSubObject<UIButton>(mLoadgameBtn);
        if (null != loadBtn)
        {
            UIEventListener.Get(loadBtn.gameObject).onClick += this.OnClickLoadGameBtn;
        }
    }

    public void OnClickNewGameBtn(GameObject btn)
    {
    }

    public void OnClickLoadGameBtn(GameObject btn)
    {
    }
}
