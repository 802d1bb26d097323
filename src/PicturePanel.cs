/*
 * Handles the photo overlay. Start wires the five share buttons to one share handler and the Frame
 * button to a back handler, and caches the role's Animator and the main camera. CaptureCamera
 * renders a camera into an off-screen texture, saves it as a PNG under BundleManager.DataPath and
 * returns the texture. OnClickShareBtn later passes that same file path to ShareSDK. The share
 * bar's fade-in ends by enabling the Frame collider, so tapping to go back only works after the
 * bar has appeared.
 */
using UnityEngine;
using LantaVio.Core;
using System.IO;
using cn.sharesdk.unity3d;

public class PicturePanel : PanelBase
{
    const string mPic2 = "Pic2";
    const string mReBtn = "Pic2/ReBtn";
    const string mOkBtn = "Pic2/OkBtn";
    const string mShutter = "shutter";
    const string mFranm = "Frame";
    const string mSharepq = "Frame/Share/SharePq";
    const string mSharewx = "Frame/Share/ShareWx";
    const string mShareqq = "Frame/Share/ShareQq";
    const string mSharekj = "Frame/Share/ShareKj";
    const string mSharewb = "Frame/Share/ShareWb";
    const string mShare = "Frame/Share";
    public UITexture texture;
    string[] actiontype = { "face", "show", "talk" };
    Animator animator;
    int randontype;
    int randonindex;
    Camera maincamera;
    /// <summary>
    /// Unity calls Start once, before the first frame. The Frame collider starts disabled, so taps
    /// on the frame are ignored until Disablesharealph enables it.
    /// </summary>
    void Start()
    {
        UIButton sharepqbtn = AddSubObject<UIButton>(mSharepq);
        if (null != sharepqbtn)
        {
            UIEventListener.Get(sharepqbtn.gameObject).onClick += this.OnClickShareBtn;
        }
        UIButton sharewxbtn = AddSubObject<UIButton>(mSharewx);
        if (null != sharewxbtn)
        {
            UIEventListener.Get(sharewxbtn.gameObject).onClick += this.OnClickShareBtn;
        }
        UIButton shareqqbtn = AddSubObject<UIButton>(mShareqq);
        if (null != shareqqbtn)
        {
            UIEventListener.Get(shareqqbtn.gameObject).onClick += this.OnClickShareBtn;
        }
        UIButton sharekjbtn = AddSubObject<UIButton>(mSharekj);
        if (null != sharekjbtn)
        {
            UIEventListener.Get(sharekjbtn.gameObject).onClick += this.OnClickShareBtn;
        }
        UIButton sharewbbtn = AddSubObject<UIButton>(mSharewb);
        if (null != sharewbbtn)
        {
            UIEventListener.Get(sharewbbtn.gameObject).onClick += this.OnClickShareBtn;
        }
        UIButton framebtn = AddSubObject<UIButton>(mFranm);
        if (null != framebtn)
        {
            UIEventListener.Get(framebtn.gameObject).onClick += this.OnClickBackBtn;
        }
        framebtn.GetComponent<BoxCollider>().enabled = false;
        AddSubObject<UISprite>(mPic2);
        AddSubObject<UISprite>(mShutter);
        AddSubObject<UISprite>(mShare);
        // Cached for OnClickBackBtn. RoleController.Instance and an object named "Main Camera"
        // must already exist when Start runs.
        animator = RoleController.Instance.gameObject.GetComponent<Animator>();
        maincamera = GameObject.Find("Main Camera").GetComponent<Camera>();
	}

    /// <summary>
    /// Leaves photo mode through MainScene. It restores animator speed 1, sets the pose parameter
    /// to -1, hides the share bar and disables the Frame collider until the next share fade
    /// finishes.
    /// </summary>
    public void OnClickBackBtn(GameObject btn)
    {
        (SceneBase.Instance as MainScene).ToTakeapictureBact();
        animator.speed = 1;
        animator.SetInteger("pose", -1);
        NGUITools.SetActive(FindSubObject<UISprite>(mShare).gameObject, false);
        FindSubObject<UIButton>(mFranm).GetComponent<BoxCollider>().enabled = false;
    }

    /// <summary>
    /// Captures at full screen size in RGB24, which has no alpha channel. The camera's target and
    /// RenderTexture.active are cleared before the render texture is destroyed, so the camera draws
    /// to the screen again. Every capture overwrites the same file, which is the file
    /// OnClickShareBtn shares.
    /// </summary>
    Texture2D CaptureCamera(Camera camera)
    {
        //创建一个RenderTexture对象  
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 0);
        //临时设置相关相机的targetTexture为rt, 并手动渲染相关相机  
        camera.targetTexture = rt;
        camera.Render();
        //激活这个rt, 并从中中读取像素。  
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);// 注：这个时候，它是从RenderTexture.active中读取像素  
        // Apply uploads the pixels just read, so the returned texture shows the capture.
        screenShot.Apply();
        // 建立截图存放路径  
        string path = BundleManager.DataPath + "CaptureScreenshot/";
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        string filename = "_image_.png";
        camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        byte[] data = screenShot.EncodeToPNG();
        System.IO.File.WriteAllBytes(path + filename, data);
        Debug.Log(string.Format("截屏了一张照片: {0}", filename));
        return screenShot;
    }

    /// <summary>
    /// Shows the shutter sprite and adds a new TweenAlpha that fades it from 1 to 0. The one-shot
    /// finish callback, Disableshutter, hides the sprite, restores alpha 1 and removes the tween,
    /// so the next call starts from a clean state.
    /// </summary>
    public void tweenAlphShutter(){

        NGUITools.SetActive(FindSubObject<UISprite>(mShutter).gameObject, true);
        Debug.Log("tweenAlphShutter");
        TweenAlpha tlpScale = FindSubObject<UISprite>(mShutter).gameObject.AddComponent<TweenAlpha>();
        tlpScale.from = 1f;
        tlpScale.to = 0f;
        tlpScale.Play();
        EventDelegate.Add(tlpScale.onFinished, new EventDelegate.Callback(Disableshutter), true);
    }

    void Disableshutter(){

        NGUITools.SetActive(FindSubObject<UISprite>(mShutter).gameObject, false);
        FindSubObject<UISprite>(mShutter).alpha = 1.0f;
        Destroy(FindSubObject<UISprite>(mShutter).GetComponent<TweenAlpha>());
        Debug.Log("Disableshutter");

    }

    /// <summary>
    /// Fades the share bar in from 0 to 1. Its one-shot callback removes the tween and enables the
    /// Frame collider.
    /// </summary>
    public void tweenAlphShare(){

        NGUITools.SetActive(FindSubObject<UISprite>(mShare).gameObject, true);
        TweenAlpha tlpScale = FindSubObject<UISprite>(mShare).gameObject.AddComponent<TweenAlpha>();
        tlpScale.from = 0f;
        tlpScale.to = 1f;
        tlpScale.Play();
        EventDelegate.Add(tlpScale.onFinished, new EventDelegate.Callback(Disablesharealph), true);
    }
    void Disablesharealph()
    {
        Destroy(FindSubObject<UISprite>(mShare).GetComponent<TweenAlpha>());
        FindSubObject<UIButton>(mFranm).GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Picks the platform from the clicked button's object name and shares the saved screenshot
    /// file. A name that matches none of the five does nothing. QZone is given 0 as the second
    /// argument, while the other platforms are given 2.
    /// </summary>
    public void OnClickShareBtn(GameObject btn){
        Debug.Log("OnClickShareBtn::" + btn.name);
        string path = BundleManager.DataPath + "CaptureScreenshot/";
        string filename = "_image_.png";

        filename = path + filename;
        if (btn.name == "ShareWx"){
            SingletonObject<ShareSDKMng>.Instance.shareContent(PlatformType.WeChat, 2, filename,string.Empty,string.Empty,string.Empty); 
        }else if (btn.name == "SharePq")
        {
            SingletonObject<ShareSDKMng>.Instance.shareContent(PlatformType.WeChatMoments, 2, filename, string.Empty, string.Empty, string.Empty); 
        }else if (btn.name == "ShareQq")
        {
            SingletonObject<ShareSDKMng>.Instance.shareContent(PlatformType.QQ, 2, filename, string.Empty, string.Empty, string.Empty); 
        }else if (btn.name == "ShareKj")
        {
            SingletonObject<ShareSDKMng>.Instance.shareContent(PlatformType.QZone, 0, filename, string.Empty, string.Empty, string.Empty); 
        }else if (btn.name == "ShareWb")
        {
            SingletonObject<ShareSDKMng>.Instance.shareContent(PlatformType.SinaWeibo, 2, filename, string.Empty, string.Empty, string.Empty); 
        }
    }


}
