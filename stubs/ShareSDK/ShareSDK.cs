// Stand-in for ShareSDK (cn.sharesdk.unity3d): a share service; it shares nothing and only logs the share.
using UnityEngine;

namespace cn.sharesdk.unity3d
{
	/// <summary>Fixed values: the native app sends them as integers (0 means no platform).</summary>
	public enum PlatformType { SinaWeibo = 1, QZone = 6, WeChat = 22, WeChatMoments = 23, QQ = 24 }

	/// <summary>What is shared: ShareSDKMng fills it from shareContent's arguments.</summary>
	public class ShareContent
	{
		public int ShareType;
		public string Title;
		public string Text;
		public string ImageUrl;
		public string Url;
	}

	public class ShareSDK : MonoBehaviour
	{
		int mReqID;

		/// <summary>Logs the share (nothing is sent anywhere); returns the request id.</summary>
		public int ShareContent(PlatformType platform, ShareContent content)
		{
			int reqID = ++mReqID;
			Debug.Log("ShareSDK share #" + reqID + " to " + platform + ": type " + content.ShareType + ", title \"" + content.Title
				+ "\", text \"" + content.Text + "\", image \"" + content.ImageUrl + "\", url \"" + content.Url + "\"");
			return reqID;
		}
	}
}
