/*
 * Enters the friend (7), dialog (6), room (12) and logout (10) scenes through Game.Receive. Each
 * test then feeds the server replies that build role models and checks the resulting hierarchy,
 * labels, silhouettes, camera and outgoing messages. Every test starts with Game.Launch and finds
 * objects by hierarchy path. A path that is not found makes the Text and Shown helpers throw
 * rather than fail an assert.
 */
using System.Collections.Generic;
using System.IO;
using LantaVio;
using LantaVio.Table;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The friend, dialog, room and logout scenes, each entered with RepEnterScene as the app does.</summary>
public class VisitSceneTests
{
    /// <summary>
    /// Path prefix shared by every friend panel widget under the UI root.
    /// </summary>
    private const string Panel = "UI Root/Camera/FriendPanel/";

    private static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<UILabel>().text;
    }

    /// <summary>
    /// The renderer belongs to a silhouette object ("jianying" and its left and right forms), which
    /// is shown while no model stands in its place.
    /// </summary>
    private static bool Shown(string renderer)
    {
        return GameObject.Find(renderer).GetComponent<MeshRenderer>().enabled;
    }

    [Fact]
    public void FriendSceneBuildsTheFriendAndShowsTheirItems()
    {
        Game.Launch();
        Game.Receive("RepEnterScene", "{\"sceneId\":7}");
        Assert.Equal("{\"sceneId:\": 7}", Game.LastSent("OnLoadedEnd"));
        // 202 holds -1, so the scan of that slot ends before 203.
        Game.Receive("RepFriendInfo", """
            {"resId":2000020000,"parts":"134,0,131,129,126,-1,128","iconPath":"","sex":"0","is3D":"1",
             "friendornament":"[{\"201\":\"141\"},{\"202\":\"-1\",\"203\":\"89\"},{\"205\":\"81\"}]"}
            """);

        GameObject friend = GameObject.Find("FriendRole");
        Assert.NotNull(friend.transform.Find("Headdress/headdress141"));
        Assert.Null(friend.transform.Find("gloves/glove89"));
        // Once the 3D friend's parts have loaded, the silhouette is hidden.
        Assert.False(Shown("jianying"));
        // With an empty iconPath and sex "0", the head shows the default male texture.
        Assert.Equal("default_male@2x", GameObject.Find(Panel + "Head").GetComponent<UITexture>().mainTexture.name);
        // The head widget's SpinWithMouse turns the friend model itself.
        Assert.Equal(friend.transform, GameObject.Find(Panel + "Head").GetComponent<SpinWithMouse>().target);

        // 129 comes after 131 in the same slot and wins.
        string[,] toggles = { { "DressBtn", "衬衫" }, { "Dress2Btn", "长裤" }, { "HairBtn", "短发" }, { "ShoesBtn", "运动鞋" } };
        // Each part button puts its item name and series in the title, and every one of these
        // items shares the same description.
        for (int i = 0; i < toggles.GetLength(0); i++)
        {
            Game.Click(Panel + "Part/" + toggles[i, 0], 0.5f);
            Assert.Equal(toggles[i, 1] + "\n新手系列·他", Text(Panel + "Intro/Title"));
            Assert.Equal("初次见面时可以挑选的装扮。", Text(Panel + "Intro/Scroll View/Desc"));
        }
        Game.Click(Panel + "Intro/PriceBtn");
        // The price button sends "2"; further down, the title button sends "1" and the description
        // button sends "3".
        Assert.Equal("2", Game.LastSent("ReqReadConomic"));

        // RingsBtn is clicked twice, and the grid then lists the two ornaments that were put on:
        // 141 and 81, but not 89.
        Game.Click(Panel + "Part/RingsBtn");
        Game.Click(Panel + "Part/RingsBtn");
        int labels = 0;
        foreach (Transform label in GameObject.Find(Panel + "Intro/EquipmentScrollView/Grid").transform)
        {
            labels++;
        }
        Assert.Equal(2, labels);
        Assert.Equal("发卡\n好友系列", Text(Panel + "Intro/EquipmentScrollView/Grid/141"));
        Assert.Equal("项链\n新手系列·她", Text(Panel + "Intro/EquipmentScrollView/Grid/81"));
        Game.Click(Panel + "Intro/TitleBtn");
        Assert.Equal("1", Game.LastSent("ReqReadConomic"));
        // Clicking a grid label shows that ornament's own description.
        Game.Click(Panel + "Intro/EquipmentScrollView/Grid/141");
        Assert.Equal("好友送的发卡。", Text(Panel + "Intro/Scroll View/Desc"));
        Game.Click(Panel + "Intro/DescBtn");
        Assert.Equal("3", Game.LastSent("ReqReadConomic"));

        // The camera came in when the friend loaded; played back later, it goes out again.
        Assert.Equal(4.4f, Camera.main.transform.position.z, 3);
        ((FriendScene)SceneBase.Instance).PlayTweenMain(false);
        // One simulated second lets the tween move the camera from z 4.4 back to 5.
        EngineHost.RunSeconds(1);
        Assert.Equal(5f, Camera.main.transform.position.z, 3);

        int backs = Game.CountSent("ReqEnterScene");
        Game.Click(Panel + "BackBtn");
        // The second click sends no further ReqEnterScene, so the count rises by one only, with
        // scene 4 as its payload.
        Game.Click(Panel + "BackBtn");
        Assert.Equal(backs + 1, Game.CountSent("ReqEnterScene"));
        Assert.Equal("4", Game.LastSent("ReqEnterScene"));
    }

    [Fact]
    public void FriendTutorialButtonHidesTheTutorialRemembersItAndSwitchesTheLightOn()
    {
        Game.Launch();
        // Clearing the flag makes the friend equipment tutorial show on entry.
        TeachManager.mFriendEquipmentTeach = false;
        Game.Receive("RepEnterScene", "{\"sceneId\":7}");
        Light light = GameObject.Find("Directional light").GetComponent<Light>();
        // The light stays off while the tutorial is up.
        Assert.False(light.enabled);
        Game.Receive("RepFriendInfo", """{"resId":2000020000,"parts":"134","iconPath":"","sex":"0","is3D":"0"}""");

        Game.Click(Panel + "TeachButton");
        Assert.Null(GameObject.Find(Panel + "TeachButton"));
        Assert.Null(GameObject.Find(Panel + "Part/TeachSprite1"));
        Assert.True(light.enabled);
        // The flag is written to TeachConfig.json under Game.DataPath, so the tutorial stays
        // dismissed.
        JObject config = JObject.Parse(File.ReadAllText(Path.Combine(Game.DataPath, "TeachConfig.json")));
        Assert.True((bool)config["mFriendEquipmentTeach"]);
    }

    [Fact]
    public void A2DFriendShowsOnlyTheSilhouetteAndFriendInfoMissingAFieldBuildsNothing()
    {
        Game.Launch();
        Game.Receive("RepEnterScene", "{\"sceneId\":7}");
        // The reply lacks "sex", which logs a fatal error and leaves no FriendRole and no
        // silhouette.
        string log = Game.LogOf(() => Game.Receive("RepFriendInfo", """{"resId":1000010000,"parts":"90","iconPath":"","is3D":"1"}"""));
        Assert.Contains("Fatal", log);
        Assert.Null(GameObject.Find("FriendRole"));
        Assert.False(Shown("jianying"));

        // When is3D is "0", the silhouette is shown instead of a model; with sex "1" it uses the
        // jianying0 material.
        Game.Receive("RepFriendInfo", """{"resId":1000010000,"parts":"90","iconPath":"","sex":"1","is3D":"0"}""");
        Assert.True(Shown("jianying"));
        Assert.Equal("jianying0", GameObject.Find("jianying").GetComponent<MeshRenderer>().material.name);
        Assert.Null(GameObject.Find("FriendRole"));
    }

    [Fact]
    public void AGirlFriendsTopShowsUnderDressAndAFriendIsBuiltWithoutThePanel()
    {
        Game.Launch();
        // A girl's top shows under Dress, as her saved model files it.
        Game.Receive("RepEnterScene", "{\"sceneId\":7}");
        Game.Receive("RepFriendInfo", """{"resId":1000010000,"parts":"90,92","iconPath":"","sex":"1","is3D":"1"}""");
        Game.Click(Panel + "Part/DressBtn", 0.5f);
        Assert.Equal("白色上衣\n新手系列·她", Text(Panel + "Intro/Title"));

        // Without its panel the friend is still built.
        Game.Receive("RepEnterScene", "{\"sceneId\":7}");
        UIControl.Instance.UnLoadPanel("FriendPanel");
        Game.Receive("RepFriendInfo", """{"resId":1000010000,"parts":"90","iconPath":"","sex":"1","is3D":"1"}""");
        Assert.NotNull(GameObject.Find("FriendRole/hair/hair90"));
    }

    [Fact]
    public void DialogSceneBuildsBothPlayersAndFollowsTheTalkAndTheKeyboard()
    {
        Game.Launch();
        Game.Receive("RepEnterScene", "{\"sceneId\":6}");
        Assert.Equal("{\"sceneId:\": 6}", Game.LastSent("OnLoadedEnd"));
        Game.Receive("RepDialogRoleInfo", """
            {"leftId":1000010000,"leftParts":"90,0,92,80,91","leftornament":"[{\"201\":\"141\"}]",
             "rightId":2000020000,"rightParts":"134,129,-1,126","rightornament":"[{\"205\":\"81\"}]"}
            """);
        Transform left = GameObject.Find("LeftRole").transform;
        Transform right = GameObject.Find("RightRole").transform;
        Assert.NotNull(left.Find("Headdress/headdress141"));
        Assert.NotNull(right.Find("Necklace/necklace81"));
        // Both silhouettes are hidden once each side's model has been built.
        Assert.False(Shown("jianyingleft") || Shown("jianyingright"));

        // The acting side grows to scale 1.03 while the other side stays at 1.
        Game.Receive("RepDialogAct", """{"side":"left","action":"5"}""");
        Assert.Equal(1.03f, left.localScale.x, 3);
        Assert.Equal(1f, right.localScale.x, 3);
        // ChangeActivePlayer with a null argument moves the highlight to the other side.
        GameObject.Find("DialogScene").transform.SendMessage("ChangeActivePlayer", null);
        Assert.Equal(1.03f, right.localScale.x, 3);
        Assert.Equal(1f, left.localScale.x, 3);

        Game.Receive("RepUserInput", """{"keyboard":"up"}""");
        // The keyboard reply "up" sets the camera height to 0.8; ChangeUserInput with null then
        // moves it to 1.1.
        Assert.Equal(0.8f, Camera.main.transform.position.y, 3);
        GameObject.Find("DialogScene").transform.SendMessage("ChangeUserInput", null);
        Assert.Equal(1.1f, Camera.main.transform.position.y, 3);
    }

    [Fact]
    public void DialogRoleInfoWithoutLeftPartsOrOrnamentsStillBuildsBothPlayers()
    {
        Game.Launch();
        Game.Receive("RepEnterScene", "{\"sceneId\":6}");
        Game.Receive("RepDialogRoleInfo", """{"leftId":1000010000,"leftornament":"","rightId":2000020000,"rightParts":"134"}""");
        // The left player has no part to wait for, so its silhouette stays in its place.
        Assert.True(Shown("jianyingleft"));
        // The right side still builds from its single part, although the left side has no parts
        // and an empty ornament string.
        Assert.NotNull(GameObject.Find("RightRole/hair/hair134"));
        Assert.False(Shown("jianyingright"));
    }

    [Fact]
    public void RoomSceneDropsEmptySlotsAndRevealsTheOwnerWhenItsPartsHaveLoaded()
    {
        Game.Launch();
        Game.Receive("RepEnterScene", "{\"sceneId\":12}");
        Assert.Equal("{\"sceneId:\": 12}", Game.LastSent("OnLoadedEnd"));
        // 201 holds -1 and ends its scan; 212 is past the last slot.
        Game.Receive("RepRoomRoleInfo", """
            {"resId":1000010000,"parts":"90,0,78,-1,91",
             "roomroleornament":"[{\"201\":\"-1\",\"202\":\"141\"},{\"212\":\"89\"},{\"205\":\"81\"}]"}
            """);
        GameObject owner = GameObject.Find("OwnerRole");
        // Part 78 is filed under "Luppercloth " (trailing space included), while parts 0 and -1
        // add nothing.
        Assert.NotNull(owner.transform.Find("Luppercloth /dress78"));
        Assert.NotNull(owner.transform.Find("Necklace/necklace81"));
        Assert.Null(owner.transform.Find("Headdress/headdress141"));
        Assert.Null(owner.transform.Find("gloves/glove89"));
        // The owner's parts have loaded, so the silhouette is hidden.
        Assert.False(Shown("jianying"));
    }

    [Fact]
    public void LoadPartCRevealsTheBodyOnlyWhenTheLastListedPartArrives()
    {
        Game.Launch();
        Game.Receive("RepEnterScene", "{\"sceneId\":12}");
        // The silhouette is forced on so the test can see LoadPartC turn it off.
        GameObject.Find("jianying").GetComponent<MeshRenderer>().enabled = true;
        GameObject body = new GameObject("Body");
        RoleController role = body.AddComponent<RoleController>();
        body.SetActive(false);
        // The body waits on exactly these two ids.
        role.AddDownBundleList(new List<int> { 134, 128 });

        // Loading 134 a second time does not complete the list; the body stays hidden, with the
        // silhouette on, until 128 arrives.
        foreach (int id in new[] { 134, 134, 128 })
        {
            Assert.False(body.activeSelf);
            Assert.True(Shown("jianying"));
            // Each part's path, type, mesh, parts and version come from its Res table row.
            Res res = TablePool.Instance.GetDataByKey<Res>(id);
            role.LoadPartC(res.path, id, res.partType, res.meshName, res.parts, res.version);
            EngineHost.RunSeconds(1);
        }
        Assert.True(body.activeSelf);
        Assert.False(Shown("jianying"));
        Object.Destroy(body);
    }

    [Fact]
    public void LogoutUnloadsThePanelsResetsTheRoleAndShowsTheDefaultGirl()
    {
        Game.Launch();
        Game.Receive("RepEnterScene", "{\"sceneId\":7}");
        // Role data, packs and equips are filled here so the logout has state to clear.
        RoleDataMng.Instance.Firstlist = new JObject();
        RoleDataMng.Instance.gRolePacksDic[RoleDataMng.PacksType.Hair] = new List<int> { 134 };
        AvatarUtils.equips[14] = new AvatarUtils.EquipInfo { resId = 134, meshes = new List<GameObject>() };
        AvatarUtils.parts[14] = 134;

        // Scene 10 is the logout: it unloads the friend panel and clears the role data set above.
        Game.Receive("RepEnterScene", "{\"sceneId\":10}");
        Assert.Null(UIControl.Instance.GetPanel("FriendPanel"));
        Assert.Null(GameObject.Find(Panel));
        Assert.Null(RoleDataMng.Instance.Firstlist);
        Assert.Empty(RoleDataMng.Instance.gRolePacksDic);
        Assert.Empty(AvatarUtils.equips);
        // The parts array is reset to 40 zeros.
        Assert.Equal(new int[40], AvatarUtils.parts);
        // The default girl model is created with her hair child in place.
        Assert.NotNull(GameObject.Find("girl(Clone)/hairY"));
        Assert.Equal("{\"sceneId:\": 10}", Game.LastSent("OnLoadedEnd"));
    }
}
