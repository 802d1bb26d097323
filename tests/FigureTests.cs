/*
 * Drives the figure editor on the main scene through Game.Click and Game.Receive, and checks the
 * worn parts through AvatarUtils.HasEquip and the transforms under scene.mBody. OpenEditor enters
 * with a role model, sends the owned packs and taps SettingBtn. SaveWithPhoto builds on it: it
 * changes the hair, presses OkBtn and fires the pose's TakePhoto event by SendMessage.
 * GameObject.Find returns only active objects, so panel and widget switches are asserted as null
 * or non-null lookups on the path constants.
 */
using System.IO;
using LantaVio;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class FigureTests
{
    private const string Fig = "UI Root/Camera/FigurePanel/";
    /// <summary>
    /// Rows in the item grid are named by item id, so Grid + "90" is the row for item 90.
    /// </summary>
    private const string Grid = Fig + "Equip/List/UIGrid/";
    private const string Pic = "UI Root/Camera/PicturePanel/";
    /// <summary>
    /// Boy is a roleSex 0 model. Adorned already wears three ornaments, in slots 201, 202 and 204,
    /// which is enough for a fourth to be refused.
    /// </summary>
    private const string Boy = "{\"roleSex\":0,\"hair\":134,\"clothes\":129,\"trousers\":126}";
    private const string Adorned = "{\"roleSex\":1,\"hair\":79,\"ornament\":\"[{\\\"201\\\":\\\"83\\\"},{\\\"202\\\":\\\"84\\\"},{\\\"204\\\":\\\"81\\\"}]\"}";

    /// <summary>MainScene with the role and its packs, then SettingBtn and the editor's start delay.</summary>
    private static MainScene OpenEditor(string model, string packs)
    {
        MainScene scene = MainSceneTests.EnterWithRole(model);
        Game.Receive("RepPacksInfo", packs);
        Game.Click(MainSceneTests.Main + "SettingBtn");
        return scene;
    }

    /// <summary>A changed hair, OkBtn, then the pose's animation event TakePhoto and the photo's run.</summary>
    private static MainScene SaveWithPhoto()
    {
        // The packs own only hair 90, so the hair list offers it next to the worn hair 79.
        MainScene scene = OpenEditor(MainSceneTests.Girl, "[{\"elementType\":101,\"elementId\":90}]");
        Game.Click(Fig + "Part/HairBtn");
        Game.Click(Grid + "90");
        Game.Click(Fig + "OkBtn");
        // SendMessage calls TakePhoto on the body's components, as the pose animation's event
        // would. The three seconds let the capture and the save message finish.
        scene.mBody.transform.SendMessage("TakePhoto", null);
        EngineHost.RunSeconds(3);
        return scene;
    }

    [Fact]
    public void EditorListsTheOwnedItemsEquipsAndTakesThemOffShowsTheirTextsAndSpins()
    {
        MainScene scene = MainSceneTests.EnterWithRole(MainSceneTests.Girl);
        // Hair 90 and item 82 of type 105 are owned.
        Game.Receive("RepPacksInfo", "[{\"elementType\":101,\"elementId\":90},{\"elementType\":105,\"elementId\":82}]");
        // The click waits only half a second. HairBtn has no UIEventListener yet at that point,
        // because the buttons are wired only after the editor's start delay, which the extra
        // second then covers.
        Game.Click(MainSceneTests.Main + "SettingBtn", 0.5f);
        Assert.Null(GameObject.Find(Fig + "Part/HairBtn").GetComponent<UIEventListener>());
        EngineHost.RunSeconds(1);

        Game.Click(Fig + "Part/HairBtn");
        // Hair 79 is the girl's worn hair, so its row shows the equipped sprite; row 90's second
        // icon loads the texture icon90_2.
        Assert.Equal("已装备标记", Game.TagState(Grid + "79"));
        Assert.Equal("icon90_2", GameObject.Find(Grid + "90/Icon2").GetComponent<UITexture>().mainTexture.name);
        // The title shows the selected item's name and its series on two lines, and equipping 90
        // changes it.
        Assert.Equal("马尾\n新手系列·她", GameObject.Find(Fig + "Intro/Title").GetComponent<UILabel>().text);
        Game.Click(Grid + "90");
        Assert.NotNull(scene.mBody.transform.Find("hair/hair90"));
        Assert.Null(scene.mBody.transform.Find("hair/hair79"));
        Assert.Equal("长发\n新手系列·她", GameObject.Find(Fig + "Intro/Title").GetComponent<UILabel>().text);
        // The title and description buttons both send ReqReadConomic with the payload 1.
        Game.Click(Fig + "Intro/TitleBtn");
        Assert.Equal("ReqReadConomic 1", MainSceneTests.Last());
        // A second tap on the equipped row takes the item off.
        Game.Click(Grid + "90");
        Assert.False(AvatarUtils.HasEquip(90));
        Game.Click(Fig + "Intro/DescBtn");
        Assert.Equal("ReqReadConomic 1", MainSceneTests.Last());

        Game.Click(Fig + "Part/ShoesBtn");
        Game.Click(Grid + "82");
        // Equipping 82 replaces 91, the shoe the girl wore before; the saved model below also
        // shows 91 for this role.
        Assert.True(AvatarUtils.HasEquip(82) && !AvatarUtils.HasEquip(91));
        Game.Click(Fig + "Part/AnimBtn");
        // AnimBtn sets the show parameter to a value from 1 to 5; any value in that range passes.
        Assert.InRange((int)Game.AnimatorParameter(scene.mBody, "show"), 1, 5);
        Game.Click(Fig + "ShowBtn");
        // ShowBtn switches to show mode: Equip and ShowBtn are hidden, and SpinBtn's SpinWithMouse
        // turns the body.
        Assert.True(GameObject.Find(Fig + "SpinBtn") != null && GameObject.Find(Fig + "Equip") == null && GameObject.Find(Fig + "ShowBtn") == null);
        Assert.True(GameObject.Find(Fig + "SpinBtn").GetComponent<SpinWithMouse>().target == scene.mBody.transform);
    }

    [Fact]
    public void OkSavesAChangedOutfitWithAPhotoAndTheFrameLeadsBackToTheEditor()
    {
        // No packs are owned, so opening the hair list changes nothing. OkBtn therefore sends no
        // message and opens no PicturePanel.
        OpenEditor(MainSceneTests.Girl, "[]");
        Game.Click(Fig + "Part/HairBtn");
        int sent = Game.Sent.Count;
        Game.Click(Fig + "OkBtn");
        Assert.True(sent == Game.Sent.Count && GameObject.Find(Pic) == null);
        // A photo left by an earlier test is deleted, so the later existence check proves that
        // this save wrote it.
        string photo = Path.Combine(Game.DataPath, "CaptureScreenshot", "_image_.png");
        if (File.Exists(photo))
        {
            File.Delete(photo);
        }

        MainScene scene = SaveWithPhoto();
        Assert.True(GameObject.Find(Fig) == null && GameObject.Find(Pic + "shutter") == null);
        // After TakePhoto the pose is held: the pose parameter is between 1 and 5 and the animator
        // speed is 0.
        Assert.InRange((int)Game.AnimatorParameter(scene.mBody, "pose"), 1, 5);
        Assert.Equal(0f, scene.mBody.GetComponent<Animator>().speed);
        Assert.True(File.Exists(photo));
        // The saved model has the chosen hair 90, the shoe 91 kept from the worn outfit, and an
        // imageUrl relative to DataPath.
        JObject saved = JObject.Parse(Game.LastSent("ReqSavePlayerModel"));
        Assert.Equal(90, (int)saved["hair"]);
        Assert.Equal(91, (int)saved["shoe"]);
        Assert.Equal("CaptureScreenshot/_image_.png", (string)saved["imageUrl"]);
        // The frame's collider is enabled once the photo is done, so the tap below can land.
        Assert.True(GameObject.Find(Pic + "Frame").GetComponent<BoxCollider>().enabled);

        // Tapping the frame reopens the editor, restores animator speed 1 and resets pose to -1.
        Game.Click(Pic + "Frame");
        Assert.True(GameObject.Find(Fig) != null && GameObject.Find(Pic) == null);
        Assert.Equal(1f, scene.mBody.GetComponent<Animator>().speed);
        Assert.Equal(-1, Game.AnimatorParameter(scene.mBody, "pose"));
    }

    [Fact]
    public void ShareButtonsAndTheAppsShareMessageReachTheShareService()
    {
        SaveWithPhoto();
        // The share log shows the path with forward slashes, so backslashes from Path.Combine are
        // replaced.
        string photo = Path.Combine(Game.DataPath, "CaptureScreenshot", "_image_.png").Replace('\\', '/');
        // Each row pairs a share button with the target and share type expected in the log; only
        // ShareKj uses type 0.
        string[,] buttons = { { "ShareWx", "WeChat: type 2" }, { "SharePq", "WeChatMoments: type 2" }, { "ShareQq", "QQ: type 2" },
                              { "ShareKj", "QZone: type 0" }, { "ShareWb", "SinaWeibo: type 2" } };
        for (int i = 0; i < buttons.GetLength(0); i++)
        {
            // The log is captured per click, so each assertion sees only that button's share line:
            // title, text and url are empty and the image is the saved photo.
            string log = Game.LogOf(() => Game.Click(Pic + "Frame/Share/" + buttons[i, 0]));
            Assert.Contains(" to " + buttons[i, 1] + ", title \"\", text \"\", image \"" + photo + "\", url \"\"", log);
        }
        // Platform 22 with sharetype 1 reaches the same target as ShareWx and passes every field
        // through unchanged.
        string shared = Game.LogOf(() => Game.Receive("RepShareMessage", "{\"platform\":22,\"sharetype\":1,\"title\":\"t\",\"text\":\"x\",\"image\":\"i.png\",\"url\":\"http://u\"}"));
        Assert.Contains(" to WeChat: type 1, title \"t\", text \"x\", image \"i.png\", url \"http://u\"", shared);
    }

    [Fact]
    public void ShareMessageFillsMissingFieldsWithDefaultsAndPlatformZeroSharesNothing()
    {
        Game.Launch();
        // Platform 1 alone becomes type 0 with an empty title, text, image and url.
        Assert.Contains(" to SinaWeibo: type 0, title \"\", text \"\", image \"\", url \"\"", Game.LogOf(() => Game.Receive("RepShareMessage", "{\"platform\":1}")));
        // A message with no platform, or with platform 0, logs no share at all.
        Assert.DoesNotContain("ShareSDK share", Game.LogOf(() => Game.Receive("RepShareMessage", "{\"title\":\"t\",\"image\":\"i.png\"}")));
        Assert.DoesNotContain("ShareSDK share", Game.LogOf(() => Game.Receive("RepShareMessage", "{\"platform\":0,\"sharetype\":2}")));
    }

    [Fact]
    public void AFourthOrnamentIsRefusedUntilOneComesOffAndOtherPartsAreNotCounted()
    {
        // The role wears three ornaments and owns ornament 85 of type 205 and hair 90.
        MainScene scene = OpenEditor(Adorned, "[{\"elementType\":205,\"elementId\":85},{\"elementType\":101,\"elementId\":90}]");
        Game.Click(Fig + "Part/RingsBtn");
        // The fourth ornament is refused: 85 is not worn, and the too-many prompt replaces the
        // list until yes closes it.
        Game.Click(Grid + "85");
        Assert.False(AvatarUtils.HasEquip(85));
        Assert.True(GameObject.Find(Fig + "SpriteTooMuchOrnament") != null && GameObject.Find(Fig + "Equip/List") == null);
        Game.Click(Fig + "SpriteTooMuchOrnament/yes");
        Assert.True(GameObject.Find(Fig + "SpriteTooMuchOrnament") == null && GameObject.Find(Fig + "Equip/List") != null);

        Game.Click(Fig + "Part/HairBtn");
        Game.Click(Grid + "90");
        // Hair can still change with three ornaments worn, so only ornaments count toward the
        // limit.
        Assert.True(AvatarUtils.HasEquip(90));
        Game.Click(Fig + "Part/RingsBtn");
        // Taking off 84 leaves two ornaments, so 85 goes on and appears as cape85 under Cape.
        Game.Click(Grid + "84");
        Game.Click(Grid + "85");
        Assert.True(AvatarUtils.HasEquip(85) && !AvatarUtils.HasEquip(84));
        Assert.NotNull(scene.mBody.transform.Find("Cape/cape85"));
    }

    [Fact]
    public void RowsTagEquippedSeenAndNewItemsAndABodyItemCannotComeOff()
    {
        // Clearing PlayerPrefs resets whatever earlier tests stored there, so rows 131 and 92
        // start with the N tag.
        PlayerPrefs.DeleteAll();
        OpenEditor(Boy, "[{\"elementType\":102,\"elementId\":131},{\"elementType\":102,\"elementId\":92}]");
        Game.Click(Fig + "Part/DressBtn");
        // Rows are read in the order 131, 92, 129: owned and unseen rows show N, and the worn 129
        // shows the equipped sprite.
        Assert.Equal(new[] { "N标记", "N标记", "已装备标记" }, new[] { Game.TagState(Grid + "131"), Game.TagState(Grid + "92"), Game.TagState(Grid + "129") });
        // Tapping the worn body item 129 does not take it off; it stays equipped and tagged.
        Game.Click(Grid + "129");
        Assert.True(AvatarUtils.HasEquip(129));
        Assert.Equal("已装备标记", Game.TagState(Grid + "129"));

        // Equipping 92 replaces 129, whose tag is hidden ("seen"), while 131 stays new.
        Game.Click(Grid + "92");
        Assert.Equal(new[] { "N标记", "已装备标记", "seen" }, new[] { Game.TagState(Grid + "131"), Game.TagState(Grid + "92"), Game.TagState(Grid + "129") });
        Assert.False(AvatarUtils.HasEquip(129));
        // After 92 is tapped again and the list is reopened, both 92 and 129 read as seen and only
        // 131 stays new.
        Game.Click(Grid + "92");
        Game.Click(Fig + "Part/DressBtn");
        Assert.Equal(new[] { "N标记", "seen", "seen" }, new[] { Game.TagState(Grid + "131"), Game.TagState(Grid + "92"), Game.TagState(Grid + "129") });
    }

    [Fact]
    public void SavePromptRevertsTheChangeAndGoesBackToMainOrToTheUserCentre()
    {
        string[] exits = { "BackBtn", "Top/UserCenter", "Top/Setting" };
        // Each exit is paired with the last message expected: BackBtn sends ReqCheakPacks with an
        // empty payload, and the two user-centre buttons send 1 and 2.
        string[] results = { "ReqCheakPacks ", "ReqUserCenter 1", "ReqUserCenter 2" };
        OpenEditor(MainSceneTests.Girl, "[{\"elementType\":101,\"elementId\":90}]");
        // With nothing changed, UserCenter sends its request at once and switches the Top sprite.
        Game.Click(Fig + "Top/UserCenter");
        Assert.Equal("ReqUserCenter 1", MainSceneTests.Last());
        Assert.Equal("个人中心@2x", GameObject.Find(Fig + "Top").GetComponent<UISprite>().spriteName);
        for (int i = 0; i < exits.Length; i++)
        {
            Game.Click(Fig + "Part/HairBtn");
            Game.Click(Grid + "90");
            // With the hair change pending, an exit opens the Sprite prompt; no closes it and
            // keeps hair 90.
            Game.Click(Fig + exits[i]);
            Game.Click(Fig + "Sprite/no");
            Assert.True(GameObject.Find(Fig + "Sprite") == null && AvatarUtils.HasEquip(90));
            Game.Click(Fig + exits[i]);
            // Yes reverts to hair 79 and leaves; only BackBtn returns to the main screen.
            Game.Click(Fig + "Sprite/yes");
            Assert.True(AvatarUtils.HasEquip(79) && !AvatarUtils.HasEquip(90));
            Assert.Equal(results[i], MainSceneTests.Last());
            Assert.Equal(i == 0, GameObject.Find(MainSceneTests.Main) != null);
            if (i > 0)
            {
                // Nothing is changed now: back to the main screen, and into the editor again.
                Game.Click(Fig + "BackBtn");
            }
            // Every pass reopens the editor, so the next exit starts again from the worn outfit.
            Game.Click(MainSceneTests.Main + "SettingBtn");
        }
    }
}
