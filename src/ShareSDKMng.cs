using UnityEngine;
using LantaVio.Core;
using cn.sharesdk.unity3d;

/// <summary>
/// Shares to social platforms through the ShareSDK component kept on this object.
/// </summary>
public class ShareSDKMng : SingletonObject<ShareSDKMng>
{
    private ShareSDK mShareSDK;

    /// <summary>
    /// Shares one item. shareType says what is shared (PicturePanel sends 2 with an image file and
    /// 0 for QZone); empty strings leave a field out.
    /// </summary>
    public void shareContent(PlatformType platform, int shareType, string imageUrl, string url, string title, string text)
    {
        if (mShareSDK == null)
        {
            mShareSDK = gameObject.AddComponent<ShareSDK>();
        }
        ShareContent content = new ShareContent();
        content.ShareType = shareType;
        content.ImageUrl = imageUrl;
        content.Url = url;
        content.Title = title;
        content.Text = text;
        mShareSDK.ShareContent(platform, content);
    }
}
