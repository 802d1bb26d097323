/*
 * Tests the first-start flow from the guide scene to a saved role: SelectPanel picks a gender and
 * confirms it, a timed sequence leads to InitRolePanel, where parts are worn or taken off and
 * tagged, and NextBtn or CheckRoleCreated sends ReqSavePlayerModel. The tests also drive
 * AvatarUtils on a bare body to show how clashing slots are taken off and how body meshes are
 * hidden while any item covers them. Timings come from EngineHost.RunSeconds, so steps must follow
 * the order of the helpers.
 */
using System.Collections.Generic;
using LantaVio;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class RoleCreationTests
{
    /// <summary>
    /// Path prefixes for SelectPanel, InitRolePanel and its item grid.
    /// </summary>
    private const string Select = "UI Root/Camera/SelectPanel/";
    private const string Init = "UI Root/Camera/InitRolePanel/";
    private const string Grid = Init + "Equip/List/UIGrid/";

    /// <summary>A new user comes to the guide scene after a logout, as the app sends them.</summary>
    private static void EnterGuideScene()
    {
        Game.Launch();
        Game.Receive("RepEnterScene", "{\"sceneId\":10}");
        // Scene 10 comes before scene 1, as after a logout, so the guide starts fresh.
        Game.Receive("RepEnterScene", "{\"sceneId\":1}");
    }

    /// <summary>The intro, a gender, YES, and the light sequence up to InitRolePanel's countdown end.</summary>
    private static LoginScene CreateRole(bool girl)
    {
        EnterGuideScene();
        // Thirty seconds let the intro finish before the buttons are used; girl is the default, so
        // only a boy needs a click.
        EngineHost.RunSeconds(30);
        if (!girl)
        {
            Game.Click(Select + "Btns/BoyBtn_N");
        }
        Game.Click(Select + "Btns/NextBtn");
        Game.Click(Select + "Sprite/YES");
        // Twenty-five seconds run the light sequence up to the end of InitRolePanel's countdown.
        EngineHost.RunSeconds(25);
        return Object.FindObjectOfType<LoginScene>();
    }

    [Fact]
    public void NewRoleIsChosenDressedAndSaved()
    {
        EnterGuideScene();
        EngineHost.RunSeconds(3.5f);
        UILabel dialog = GameObject.Find(Select + "Dialog/Label").GetComponent<UILabel>();
        // At 3.5 seconds the dialog text is still being typed, so it is shorter than the full
        // line.
        Assert.True(dialog.text.Length < "你好~欢迎来到OwO次元".Length);
        // Clicking the dialog shows the whole line at once.
        Game.Click(Select + "Dialog", 0.5f);
        Assert.Equal("你好~欢迎来到OwO次元", dialog.text);
        EngineHost.RunSeconds(30);

        Game.Click(Select + "Btns/BoyBtn_N");
        // Choosing boy changes the dialog sprite, and the girl button stays available.
        Assert.Equal("男生", GameObject.Find(Select + "Dialog").GetComponent<UISprite>().spriteName);
        Assert.NotNull(GameObject.Find(Select + "Btns/GirlBtn_N"));
        Game.Click(Select + "Btns/NextBtn");
        // NO closes the confirm sprite and lets NextBtn ask again.
        Game.Click(Select + "Sprite/NO");
        Assert.Null(GameObject.Find(Select + "Sprite"));
        Game.Click(Select + "Btns/NextBtn");
        Game.Click(Select + "Sprite/YES");
        // Right after YES, InitRolePanel is not up yet; it comes once the 25-second sequence ends.
        Assert.Null(GameObject.Find(Init));
        EngineHost.RunSeconds(25);

        GameObject body = GameObject.Find("boy(Clone)");
        Assert.NotNull(body.transform.Find("hair/hair134"));
        // A new boy wears hair 134, and hairY is hidden.
        Assert.False(body.transform.Find("hairY").gameObject.activeSelf);
        Game.Click(Init + "Part/DressBtn");
        // Grid item names carry the part id at the end, and its icon is loaded when the tab opens.
        Assert.NotNull(GameObject.Find(Grid + "cloth_00_129/Icon").GetComponent<UITexture>().mainTexture);
        Game.Click(Grid + "cloth_00_129");
        // Shirt 129 hides the chest mesh, sets the intro title, and PriceBtn sends its id.
        Assert.NotNull(body.transform.Find("cloth/shirt129"));
        Assert.False(body.transform.Find("chest").gameObject.activeSelf);
        Assert.Equal("衬衫\n新手系列·他", GameObject.Find(Init + "Intro/Title").GetComponent<UILabel>().text);
        Game.Click(Init + "Intro/PriceBtn");
        Assert.Equal("129", Game.LastSent("ReqReadConomic"));

        Game.Click(Init + "NextBtn");
        // NextBtn sends the first save: hair 134, clothes 129, roleSex 0, first true, no shoe key,
        // and all 11 ornament keys, with "-1" for 211.
        JObject saved = JObject.Parse(Game.LastSent("ReqSavePlayerModel"));
        Assert.Equal(134, (int)saved["hair"]);
        Assert.Equal(129, (int)saved["clothes"]);
        Assert.Equal(0, (int)saved["roleSex"]);
        Assert.True((bool)saved["first"]);
        Assert.Null(saved["shoe"]);
        JArray ornament = JArray.Parse((string)saved["ornament"]);
        Assert.Equal(11, ornament.Count);
        Assert.Equal("-1", (string)ornament[10]["211"]);
    }

    [Fact]
    public void CheckRoleCreatedPutsEachPartTypeInItsSlotAndEveryOrnamentInTheArray()
    {
        LoginScene scene = CreateRole(true);
        AvatarUtils.equips.Clear();
        // Each row is a slot and its resId.
        int[,] worn = { { 35, 89 }, { 34, 82 }, { 39, 80 }, { 36, 132 }, { 24, 81 }, { 31, 81 }, { 40, 424242 } };
        for (int i = 0; i < worn.GetLength(0); i++)
        {
            AvatarUtils.equips[worn[i, 0]] = new AvatarUtils.EquipInfo { resId = worn[i, 1], meshes = new List<GameObject>() };
        }

        scene.CheckRoleCreated();

        JObject saved = JObject.Parse(Game.LastSent("ReqSavePlayerModel"));
        // Slots 35, 34, 39 and 36 fill glove, shoe, clothes and trousers; with slot 14 empty,
        // there is no hair key.
        Assert.Equal(89, (int)saved["glove"]);
        Assert.Equal(82, (int)saved["shoe"]);
        Assert.Equal(80, (int)saved["clothes"]);
        Assert.Equal(132, (int)saved["trousers"]);
        Assert.Null(saved["hair"]);
        Assert.Equal(1, (int)saved["roleSex"]);
        JArray ornament = JArray.Parse((string)saved["ornament"]);
        // Slot 24 fills ornament key 204, while key 210 stays "-1".
        Assert.Equal("81", (string)ornament[3]["204"]);
        Assert.Equal("-1", (string)ornament[9]["210"]);
    }

    [Fact]
    public void InitRolePanelEquipsTakesOffKeepsTheHairAndTagsEquippedSeenAndNew()
    {
        CreateRole(false);
        GameObject body = GameObject.Find("boy(Clone)");

        Game.Click(Init + "Part/HairBtn");
        // The tags checked are the equipped, seen and new marks: worn hair 134 is equipped, and
        // unseen hair 127 is new.
        Assert.Equal("已装备标记", Game.TagState(Grid + "hair_00_134"));
        Assert.Equal("N标记", Game.TagState(Grid + "hair_01_127"));
        // Clicking hair that is already worn keeps it; clicking another replaces it in slot 14,
        // and 134 becomes seen.
        Game.Click(Grid + "hair_00_134");
        Assert.Equal(134, AvatarUtils.equips[14].resId);
        Game.Click(Grid + "hair_01_127");
        Assert.Equal(127, AvatarUtils.equips[14].resId);
        Assert.Equal("seen", Game.TagState(Grid + "hair_00_134"));
        Assert.Equal("已装备标记", Game.TagState(Grid + "hair_01_127"));

        Game.Click(Init + "Part/ShoesBtn");
        Game.Click(Grid + "shoes_00_128");
        Assert.False(body.transform.Find("foot").gameObject.activeSelf);
        // A second click on worn shoes takes them off, shows the foot again and leaves the hair as
        // it was.
        Game.Click(Grid + "shoes_00_128");
        Assert.False(AvatarUtils.HasEquip(128));
        Assert.True(body.transform.Find("foot").gameObject.activeSelf);
        Assert.Equal("seen", Game.TagState(Grid + "shoes_00_128"));
        Assert.Equal("N标记", Game.TagState(Grid + "shoes_01_133"));
        Assert.Equal(127, AvatarUtils.equips[14].resId);

        // The next user, after a logout, starts with none of these picks.
        Game.Click(Init + "Part/DressBtn");
        Game.Click(Grid + "cloth_00_129");
        // A fresh CreateRole shows the picked shirt as new again, so picks and seen marks do not
        // carry over to the next user.
        CreateRole(false);
        Game.Click(Init + "Part/DressBtn");
        Assert.Equal("N标记", Game.TagState(Grid + "cloth_00_129"));
    }

    [Fact]
    public void ClashingPartsAreTakenOffAndABodyMeshShowsOnlyWhenNoItemHidesIt()
    {
        Game.Launch();
        AvatarUtils.equips.Clear();
        // A fresh 40-entry parts array means no item from earlier tests still hides a mesh here.
        AvatarUtils.parts = new int[40];
        GameObject body = new GameObject("body");
        foreach (string mesh in new[] { "crotch", "leg", "knee", "calf", "foot", "sole", "Lundercloth" })
        {
            new GameObject(mesh).transform.parent = body.transform;
        }
        // The calf mesh is covered by both the trousers and the boots, so it stays hidden until
        // neither is worn.
        GameObject calf = body.transform.Find("calf").gameObject;

        // trousers (17) hide crotch, leg, knee and calf; boots (34) hide calf, foot and sole.
        AvatarUtils.SetAvatar(body, Part("trousers126"), 126, 17, new[] { "trousers126" }, new[] { 7, 8, 9, 10 });
        AvatarUtils.SetAvatar(body, Part("boots82"), 82, 34, new[] { "boots82" }, new[] { 10, 11, 12 });
        Assert.True(AvatarUtils.HasEquip(126) && AvatarUtils.HasEquip(82));
        // Removing the trousers shows crotch again, but the boots still hide the calf.
        AvatarUtils.ConpartsAvatar(new[] { 17 });
        Assert.True(body.transform.Find("crotch").gameObject.activeSelf);
        Assert.False(calf.activeSelf);

        // shoes (19) clash with boots: the boots come off and the calf shows again.
        AvatarUtils.SetAvatar(body, Part("shoes91"), 91, 19, new[] { "shoes91" }, new[] { 11, 12 });
        Assert.False(AvatarUtils.HasEquip(82));
        Assert.True(calf.activeSelf);
        // The shoes in turn hide the foot.
        Assert.False(body.transform.Find("foot").gameObject.activeSelf);

        // The last part meshes (36 to 39) are counted as the others are.
        AvatarUtils.SetAvatar(body, Part("trousers126"), 126, 17, new[] { "trousers126" }, new[] { 7, 36 });
        Assert.True(AvatarUtils.HasEquip(126));
        Assert.False(body.transform.Find("Lundercloth").gameObject.activeSelf);
        AvatarUtils.ConpartsAvatar(new[] { 17 });
        Assert.True(body.transform.Find("Lundercloth").gameObject.activeSelf);
        Object.Destroy(body);
    }

    /// <summary>The part bundle's asset, as DownloadMng hands it to AvatarUtils.</summary>
    private static GameObject Part(string name)
    {
        // Loads the part's bundle from the server path and takes the asset with the same name.
        return AssetBundle.LoadFromFile(Game.ServerPath("Res/Part/" + name)).LoadAsset(name) as GameObject;
    }
}
