/*
 * Shows progress while game resources update. setDowingRes receives the batch and sets the total,
 * setCurrentDownRes names the WWW now downloading, and removeResourceFinished marks a file done.
 * Update polls the current WWW every frame to move the bar and percentage. Any name containing
 * ".manifest" is left out of every count and display. With nothing to fetch, the no-download group
 * stays visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpdateGamePanel : PanelBase
{
    //tools gameobject
    private GameObject mGameObjDown;
    private GameObject mGameObjNoDown;


    //components
    private const string mProgramBar = "GameObjDown/Progress Bar";
    private const string mProgramLable = "GameObjDown/ProgramLabel";
    private const string mDownLoadInfoLabel = "Label";
    private const string mProgramCountLable = "GameObjDown/LabelCount";

    private string mDownLoadingResName = string.Empty;
    private List<string> mToUpdateList = new List<string>();
    /// <summary>
    /// While this is set, Update reads its progress every frame.
    /// </summary>
    private WWW mDownLoadingRes;

    /// <summary>
    /// Counts the non-manifest files in the batch. The completed count is this total minus what is
    /// left in mToUpdateList.
    /// </summary>
    private int mTotalResouceCount = 0;

    public UpdateGamePanel()
    {

    }

    public override void Init()
    {
        base.Init();

        UIProgressBar mProgramBarProgress = AddSubObject<UIProgressBar>(mProgramBar);
        UILabel mProgramLableLabel = AddSubObject<UILabel>(mProgramLable);
        UILabel mProgramCountLableLabel = AddSubObject<UILabel>(mProgramCountLable);
        // GameObject.Find searches the whole scene by name, not just this panel.
        mGameObjDown = GameObject.Find("GameObjDown");
        mGameObjNoDown = GameObject.Find("GameObjNoDown");

        mProgramBarProgress.value = 0;
        // Zero scale hides the download group without deactivating it, and the no-download group
        // shows until a batch with files arrives.
        mGameObjDown.transform.localScale = new Vector3(0,0,0);
        mGameObjNoDown.transform.localScale = new Vector3(1, 1, 1);
    }

    public void setDowingRes(List<string> toUpdateList)
    {
        mToUpdateList = new List<string>();
        for (int i = 0; i < toUpdateList.Count; i++)
        {
            string tempstr = toUpdateList[i];
            // Manifest entries are neither counted nor shown, and the two methods below skip them
            // the same way.
            if (!tempstr.Contains(".manifest"))
            {
                mToUpdateList.Add(toUpdateList[i]);
            }
        }
        mTotalResouceCount = mToUpdateList.Count;
        UILabel mProgramCountLableLabel = FindSubObject<UILabel>(mProgramCountLable);
        // This is always 0 at this point. Five entries with two manifests give the label "0/3".
        int alreadyUpdateCount = mTotalResouceCount - mToUpdateList.Count;
        mProgramCountLableLabel.text = alreadyUpdateCount.ToString() + "/" + mTotalResouceCount.ToString();
        // An empty batch leaves the no-download group showing.
        if (mTotalResouceCount > 0)
        {
            mGameObjDown.transform.localScale = new Vector3(1, 1, 1);
            mGameObjNoDown.transform.localScale = new Vector3(0, 0, 0);
        }
    }

    public void setCurrentDownRes(WWW downLoadWWW,string downLoadName)
    {
        if (downLoadName.Contains(".manifest"))
        {
            return;
        }
        mDownLoadingRes = downLoadWWW;
        mDownLoadingResName = downLoadName;
        UILabel mProgramLableLabel = FindSubObject<UILabel>(mProgramLable);
        UIProgressBar mProgramBarProgress = FindSubObject<UIProgressBar>(mProgramBar);
        mProgramLableLabel.text = "0";
    }

    public void removeResourceFinished(string resName)
    {
        if (resName.Contains(".manifest"))
        {
            return;
        }
        // Stops Update's polling until setCurrentDownRes is called again.
        mDownLoadingRes = null;
        // A name that isn't in the list leaves the count unchanged.
        mToUpdateList.Remove(resName);
        // With 3 in total and one still left, the label reads "2/3".
        int alreadyUpdateCount = mTotalResouceCount - mToUpdateList.Count;
        UILabel mProgramCountLableLabel = FindSubObject<UILabel>(mProgramCountLable);
        mProgramCountLableLabel.text = alreadyUpdateCount.ToString() + "/" + mTotalResouceCount.ToString();
    }

    public override void Show(bool active)
    {
        base.Show(active);
    }

    public override void Hide(bool disable)
    {
        base.Hide(disable);
    }

	private void Update () {
        if (null != mDownLoadingRes)
        {
            UIProgressBar mProgramBarProgress = FindSubObject<UIProgressBar>(mProgramBar);
            UILabel mProgramLableLabel = FindSubObject<UILabel>(mProgramLable);
            float percent = mDownLoadingRes.progress * 100;
            // A progress of 0.4237 becomes 42.37, which "#0" rounds to "42". The argument is
            // already a string, so N2 has no effect and the label shows "42%".
            mProgramLableLabel.text = string.Format("{0:N2}%", percent.ToString("#0"));
            mProgramBarProgress.value = mDownLoadingRes.progress;
        }
    }
}
