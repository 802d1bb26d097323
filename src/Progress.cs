using UnityEngine;
using LantaVio.Core;

/// <summary>
/// Sits on an item row and shows the download progress of the row's part, read from
/// DownloadMng's download for thisid, on a UILabel ("46%") and/or UIProgressBar on the row or a
/// child. Once that download is done the widgets are hidden and this component disables itself.
/// </summary>
public class Progress : MonoBehaviour
{
    /// <summary>
    /// The item's Res path, the key of DownloadMng.mResourceWWWs.
    /// </summary>
    public string thisid;

    private UILabel mLabel;
    private UIProgressBar mBar;

    void Start()
    {
        // Hidden widgets are found too.
        UILabel[] labels = GetComponentsInChildren<UILabel>(true);
        UIProgressBar[] bars = GetComponentsInChildren<UIProgressBar>(true);
        mLabel = labels.Length > 0 ? labels[0] : null;
        mBar = bars.Length > 0 ? bars[0] : null;
        Show(false);
    }

    void Update()
    {
        WWW www;
        // Nothing to show until the part is requested.
        if (string.IsNullOrEmpty(thisid) || !SingletonObject<DownloadMng>.Instance.mResourceWWWs.TryGetValue(thisid, out www))
        {
            return;
        }
        if (www.isDone)
        {
            Show(false);
            enabled = false;
            return;
        }
        Show(true);
        if (null != mLabel)
        {
            mLabel.text = (www.progress * 100).ToString("#0") + "%";
        }
        if (null != mBar)
        {
            mBar.value = www.progress;
        }
    }

    private void Show(bool show)
    {
        if (null != mLabel)
        {
            mLabel.enabled = show;
        }
        // A bar on the row itself is left alone: hiding it would hide the row.
        if (null != mBar && mBar.gameObject != gameObject)
        {
            mBar.gameObject.SetActive(show);
        }
    }
}
