/*
 * Checks the launch and update steps against the server list PersistentRes.xml in the project's
 * AssetBundles folder. ListedFiles reads each root child's Name attribute. Panel reloads
 * UpdateGamePanel when later scenes have unloaded it, so CountLabel can read its counter. The
 * update test deletes local files and edits the versions in the local record to see which files
 * FetchNetPersistentXML fetches.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LantaVio.Table;
using UnityEngine;
using Wing;
using Xunit;

public class LaunchTests
{
    private static List<string> ListedFiles()
    {
        // A child without a Name attribute yields a null entry.
        return XDocument.Load(Game.ServerPath("PersistentRes.xml")).Root.Elements().Select(e => (string)e.Attribute("Name")).ToList();
    }

    /// <summary>The update step shows on UpdateGamePanel when it is loaded; later scenes hide or unload it.</summary>
    private static UpdateGamePanel Panel()
    {
        if (UIControl.Instance.GetPanel("UpdateGamePanel") == null)
        {
            UIControl.Instance.LoadPanel("UpdateGamePanel", "UpdateGamePanel", null, 0, true);
        }
        return UIControl.Instance.GetPanel<UpdateGamePanel>("UpdateGamePanel");
    }

    private static string CountLabel()
    {
        return Panel().transform.Find("GameObjDown/LabelCount").GetComponent<UILabel>().text;
    }

    [Fact]
    public void LaunchDownloadsTheListBuildsTheTablesAndReportsBothStages()
    {
        Game.Launch();

        Assert.Contains("OnLoadedEnd {\"sceneId:\": -1}", Game.Sent);
        Assert.Contains("OnLoadedEnd {\"sceneId:\": 0}", Game.Sent);
        List<string> files = ListedFiles();
        foreach (string name in files)
        {
            // Every listed file must equal the server's copy byte for byte.
            Assert.Equal(File.ReadAllBytes(Game.ServerPath(name)), File.ReadAllBytes(Path.Combine(Game.DataPath, name)));
        }
        // Manifests are downloaded but not counted: with 10 names, 4 of them containing
        // ".manifest", the label ends at "6/6".
        int counted = files.Count(name => !name.Contains(".manifest"));
        Assert.Equal(counted + "/" + counted, Game.LaunchCount);
        Assert.True(TablePool.Instance.HasBuilt);
        Assert.NotNull(TablePool.Instance.GetDataByKey<Res>(10000));
        Assert.True(TablePool.Instance.GetPoolSize(typeof(Clash)) > 0);
        // The launch read the TeachConfig.json that Game writes beforehand with mFirstBubble true.
        Assert.True(TeachManager.mFirstBubble);
        Assert.False(TeachManager.mMainTeach);
    }

    [Fact]
    public void UpdateStepDownloadsOnlyWhatIsNewer()
    {
        Game.Launch();
        Panel();
        List<string> files = ListedFiles();
        foreach (string name in files)
        {
            File.Delete(Path.Combine(Game.DataPath, name));
        }
        // The files are gone but the local record still matches the server's, so nothing counts as
        // newer: the label is 0/0 and no file comes back.
        Game.Run(UpdateGameMng.Instance.FetchNetPersistentXML());
        Assert.Equal("0/0", CountLabel());
        Assert.All(files, name => Assert.False(File.Exists(Path.Combine(Game.DataPath, name))));

        string record = Path.Combine(Game.DataPath, "PersistentRes.xml");
        XDocument local = XDocument.Load(record);
        // Version "0" on the first listed name makes only that file older than the server's, so
        // only it is fetched.
        local.Root.Elements().First(e => (string)e.Attribute("Name") == files[0]).SetAttributeValue("Version", "0");
        local.Save(record);
        Game.Run(UpdateGameMng.Instance.FetchNetPersistentXML());
        Assert.True(File.Exists(Path.Combine(Game.DataPath, files[0])));
        Assert.All(files.Skip(1), name => Assert.False(File.Exists(Path.Combine(Game.DataPath, name))));

        // With no local record, every listed file is fetched.
        File.Delete(record);
        Game.Run(UpdateGameMng.Instance.FetchNetPersistentXML());
        Assert.All(files, name => Assert.True(File.Exists(Path.Combine(Game.DataPath, name))));
    }

    [Fact]
    public void UpdatePanelNeverCountsManifests()
    {
        Game.Launch();
        UpdateGamePanel panel = Panel();
        // Six names with three manifests give a total of 3; finishing a manifest leaves 0/3, and
        // finishing "a" gives 1/3.
        panel.setDowingRes(new List<string> { "a", "a.manifest", "b", "b.manifest", "c", "c.manifest" });
        Assert.Equal("0/3", CountLabel());
        panel.removeResourceFinished("a.manifest");
        Assert.Equal("0/3", CountLabel());
        panel.removeResourceFinished("a");
        Assert.Equal("1/3", CountLabel());
    }
}
