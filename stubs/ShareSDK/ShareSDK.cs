// Stand-in for ShareSDK (cn.sharesdk.unity3d): a share service; it shares nothing, logs the share and reports success.
using UnityEngine;

namespace cn.sharesdk.unity3d
{
	/// <summary>Fixed values: the native app sends them as integers (0 means no platform).</summary>
	public enum PlatformType { SinaWeibo = 1, QZone = 6, WeChat = 22, WeChatMoments = 23, QQ = 24 }

	public enum ResponseState { Success, Fail, Cancel }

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
		public delegate void EventHandler(int reqID, ResponseState state, PlatformType type);

		/// <summary>Called back with the result of each share.</summary>
		public EventHandler shareHandler;

		int mReqID;

		/// <summary>Logs the share and calls shareHandler with Success at once; returns the request id.</summary>
		public int ShareContent(PlatformType platform, ShareContent content)
		{
			int reqID = ++mReqID;
			Debug.Log("ShareSDK share #" + reqID + " to " + platform + ": type " + content.ShareType + ", title \"" + content.Title
				+ "\", text \"" + content.Text + "\", image \"" + content.ImageUrl + "\", url \"" + content.Url + "\"");
			if (shareHandler != null) shareHandler(reqID, ResponseState.Success, platform);
			return reqID;
		}
	}
}
