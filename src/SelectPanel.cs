/*
 * Drives the character-select screen: the player picks girl or boy, the choice is confirmed, and
 * the LoginScene spawns the matching player. Init looks up each child by path, wires the click
 * handlers and sets the starting state with the girl selected. The sex handlers swap the visible
 * buttons, record the choice in bGirl, set flags on LoginScene and ask it to switch dialog. Next
 * opens a YES/NO confirmation, and YES passes bGirl to SpawnPlayer. LoginScene steers the dialog
 * through the public setters and ActiveDialog.
 */
using UnityEngine;

public class SelectPanel : PanelBase
{
    /// <summary>
    /// AddSubObject and FindSubObject resolve these paths relative to the panel. The _N buttons are
    /// the clickable unselected forms of each sex, while GirlBtn and BoyBtn only show the current
    /// choice.
    /// </summary>
    private const string mBtns = "Btns";
    private const string mNextBtn = "Btns/NextBtn";
    private const string mGirlBtn = "Btns/GirlBtn";
    private const string mBoyBtn = "Btns/BoyBtn";
    private const string mGirlBtn_N = "Btns/GirlBtn_N";
    private const string mBoyBtn_N = "Btns/BoyBtn_N";
    private const string mDialog = "Dialog";
    private const string mDialogLabel = "Dialog/Label";
    private const string mDialogName = "Dialog/name";
    private const string mCheck = "Sprite";
    /// <summary>
    /// YES and NO sit under the confirmation sprite that the Next button reveals.
    /// </summary>
    private const string mOk = "Sprite/YES";
    private const string mNo = "Sprite/NO";

    private const string DialogText = "hi，很高兴在这里认识你，我们可以交个朋友吗？我可以成为你的私人小助手哦~";

    private int index = 0;

    /// <summary>
    /// Starts true to match Init, which shows the selected girl button and hides the girl _N
    /// button.
    /// </summary>
    private bool bGirl = true;

    private string dialog = string.Empty;

    public SelectPanel()
    {

    }

    public override void Init()
    {
        base.Init();
        UIButton mNextBtnButton = AddSubObject<UIButton>(mNextBtn);
        if (null != mNextBtnButton)
        {
            // Only Next, the two _N buttons, the dialog, YES and NO get click handlers, so GirlBtn
            // and BoyBtn are display only.
            UIEventListener.Get(mNextBtnButton.gameObject).onClick += this.OnClickNextBtn;
        }
        UIButton mGirlBtnButton = AddSubObject<UIButton>(mGirlBtn);
        UIButton mBoyBtnButton = AddSubObject<UIButton>(mBoyBtn);
        UIButton mGirlBtn_NButton = AddSubObject<UIButton>(mGirlBtn_N);
        if (null != mGirlBtn_NButton)
        {
            UIEventListener.Get(mGirlBtn_NButton.gameObject).onClick += this.OnClickGirlBtn;
        }

        UIButton mBoyBtn_Button = AddSubObject<UIButton>(mBoyBtn_N);
        if (null != mBoyBtn_Button)
        {
            UIEventListener.Get(mBoyBtn_Button.gameObject).onClick += this.OnClickBoyBtn;
        }

        Transform dialog = AddSubObject<Transform>(mDialog);
        if ( null != dialog)
        {
            // A click anywhere on the dialog object only sets LoginScene's skip flag.
            UIEventListener.Get(dialog.gameObject).onClick += this.OnClickSkipBtn;
        }

        
        UILabel mDialogLabelText = AddSubObject<UILabel>(mDialogLabel);
        UILabel mDialogNameLabelt = AddSubObject<UILabel>(mDialogName);

        Transform btns = AddSubObject<Transform>(mBtns);
        
        UISprite mCheckSprite = AddSubObject<UISprite>(mCheck);
        UIButton okbutton = AddSubObject<UIButton>(mOk);
        if (null != okbutton)
        {
            UIEventListener.Get(okbutton.gameObject).onClick += this.OnClickOkBtn;
        }
        UIButton noButton = AddSubObject<UIButton>(mNo);
        if (null != noButton)
        {
            UIEventListener.Get(noButton.gameObject).onClick += this.OnClickNoBtn;
        }

        // Starting state: girl is selected and boy can be picked. Btns stays hidden until
        // ActiveDialog(false) runs, and the dialog until ActiveDialog(true) or
        // ActiveDialogBG(true).
        NGUITools.SetActive(mBoyBtnButton.gameObject, false);
        NGUITools.SetActive(mGirlBtnButton.gameObject, true);
        NGUITools.SetActive(mBoyBtn_Button.gameObject, true);
        NGUITools.SetActive(mGirlBtn_NButton.gameObject, false);
        NGUITools.SetActive(btns.gameObject, false);

        NGUITools.SetActive(dialog.gameObject, false);
    }

    public void SetDialogText(string text)
    {
        this.FindSubObject<UILabel>(mDialogLabel).text = text;
    }

    public void SetDialogName(string sex)
    {
        this.FindSubObject<UILabel>(mDialogName).text = sex;
    }

    public void SetNextActive()
    {
        NGUITools.SetActive(this.FindSubObject<Transform>(mNextBtn).gameObject, true);
    }

    /// <summary>
    /// With true it activates the dialog and fades it in. With false the dialog stays active and
    /// fades out through the same TweenAlpha played in reverse, and the button group appears, so
    /// picking a sex is what first reveals Btns.
    /// </summary>
    public void ActiveDialog(bool show)
    {
        if (show)
        {
            NGUITools.SetActive(this.FindSubObject<Transform>(mDialog).gameObject, true);
            TweenAlpha tween = this.FindSubObject<Transform>(mDialog).GetComponent<TweenAlpha>();
            tween.PlayForward();
        }
        else
        {
            NGUITools.SetActive(this.FindSubObject<Transform>(mBtns).gameObject, true);
            TweenAlpha tween = this.FindSubObject<Transform>(mDialog).GetComponent<TweenAlpha>();
            tween.PlayReverse();
        }
    }

    /// <summary>
    /// Unlike ActiveDialog, hiding here turns the dialog off at once, with no reverse fade, and
    /// leaves Btns alone.
    /// </summary>
    public void ActiveDialogBG(bool show)
    {
        if (show)
        {
            NGUITools.SetActive(this.FindSubObject<Transform>(mDialog).gameObject, true);
            TweenAlpha tween = this.FindSubObject<Transform>(mDialog).GetComponent<TweenAlpha>();
            tween.PlayForward();
        }
        else
        {
            NGUITools.SetActive(this.FindSubObject<Transform>(mDialog).gameObject, false);
        }
    }
    /// <summary>
    /// Opens the confirmation sprite. YES commits the choice, and NO only closes it again.
    /// </summary>
    public void OnClickNextBtn(GameObject btn)
    {
        NGUITools.SetActive(this.FindSubObject<UISprite>(mCheck).gameObject, true);
    }

    /// <summary>
    /// The cast throws InvalidCastException unless the current scene is a LoginScene, and the same
    /// holds for every handler below. It spawns with the last chosen sex, then hides the panel.
    /// </summary>
    public void OnClickOkBtn(GameObject btn)
    {
        ((LoginScene)SceneBase.Instance).SpawnPlayer(bGirl);
        this.Hide(true);
        NGUITools.SetActive(this.FindSubObject<UISprite>(mCheck).gameObject, false);
    }

    public void OnClickNoBtn(GameObject btn)
    {
        NGUITools.SetActive(this.FindSubObject<UISprite>(mCheck).gameObject, false);
    }

    public void OnClickGirlBtn(GameObject btn)
    {
        Debug.Log("OnClickGirlBtn");
        // Swaps each pair: the chosen sex shows its selected button and hides its _N, and the
        // other sex shows its _N so it can be picked next.
        NGUITools.SetActive(this.FindSubObject<UIButton>(mGirlBtn).gameObject, true);
        NGUITools.SetActive(this.FindSubObject<UIButton>(mBoyBtn).gameObject, false);
        NGUITools.SetActive(this.FindSubObject<UIButton>(mGirlBtn_N).gameObject, false);
        NGUITools.SetActive(this.FindSubObject<UIButton>(mBoyBtn_N).gameObject, true);
        bGirl = true;
        ((LoginScene)SceneBase.Instance).changeSex = true;
        // Fades the dialog out and shows Btns, then LoginScene switches dialog for code 1. The boy
        // handler passes 0, the same split ChangBGBackground uses.
        this.ActiveDialog(false);
        ((LoginScene)SceneBase.Instance).ChangeSexDialog(1);
    }

    public void OnClickBoyBtn(GameObject btn)
    {
        Debug.Log("OnClickBoyBtn");
        NGUITools.SetActive(this.FindSubObject<UIButton>(mGirlBtn).gameObject, false);
        NGUITools.SetActive(this.FindSubObject<UIButton>(mBoyBtn).gameObject, true);
        NGUITools.SetActive(this.FindSubObject<UIButton>(mGirlBtn_N).gameObject, true);
        NGUITools.SetActive(this.FindSubObject<UIButton>(mBoyBtn_N).gameObject, false);
        bGirl = false;
        ((LoginScene)SceneBase.Instance).changeSex = true;
        this.ActiveDialog(false);
        ((LoginScene)SceneBase.Instance).ChangeSexDialog(0);
    }

    public void OnClickSkipBtn(GameObject btn)
    {
        ((LoginScene)SceneBase.Instance).skipDialog = true;
    }

    /// <summary>
    /// 0 selects the first sprite name, and any other value, negatives included, selects the
    /// second.
    /// </summary>
    public void ChangBGBackground(int thesex)
    {
        if(thesex == 0)
        {
            this.FindSubObject<UISprite>(mDialog).spriteName = "男生";
        }
        else
        {
            this.FindSubObject<UISprite>(mDialog).spriteName = "女生";
        }
    }
}
