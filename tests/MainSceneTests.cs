/*
 * Tests the main scene end to end through the Game helpers: each test enters scene 4 after scene
 * 10, feeds app messages with Game.Receive, clicks objects under Main, advances engine time with
 * EngineHost.RunSeconds, and reads what went back to the app through Last, LastSent or CountSent.
 * The tests cover body loading and redressing from a saved model, pack merging, panel buttons,
 * tutorial state kept in TeachConfig.json, friend bubbles and robot speech, interactive mode,
 * screenshots, part downloads, animation commands, the music switch and the Check/TakeaPhoto save.
 * The tutorial flags and audio power are static, so the constructor snapshots the flags and
 * Dispose puts them back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LantaVio;
using LantaVio.Message;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new instance for every test and calls Dispose after it, so the snapshot and
/// restore wrap each test on its own.
/// </summary>
public class MainSceneTests : System.IDisposable
{
    // The tutorial flags and the sound switch are app-wide: each test leaves them as it found them.
    private readonly bool mainTeach, firstBubble;

    public MainSceneTests()
    {
        // Launch runs before the flags are read, so the values restored later are the ones a
        // launch leaves.
        Game.Launch();
        mainTeach = TeachManager.mMainTeach;
        firstBubble = TeachManager.mFirstBubble;
    }

    public void Dispose()
    {
        TeachManager.mMainTeach = mainTeach;
        TeachManager.mFirstBubble = firstBubble;
        // Audio power is set to 1 instead of being snapshotted, so a test that turns the music off
        // leaves the next test with it on.
        GlobalDefine.mAudioPower = 1;
    }

    /// <summary>
    /// All main panel objects are looked up under this prefix; Shown("") checks the panel itself.
    /// </summary>
    internal const string Main = "UI Root/Camera/MainPanel/";
    /// <summary>
    /// The ornament field is a JSON string that holds an array of one-key objects: slot 201 is -1
    /// and 204 holds 81, which the first test finds on the body as necklace81.
    /// </summary>
    internal const string Girl = "{\"roleSex\":1,\"hair\":79,\"glove\":-1,\"shoe\":91,\"clothes\":78,\"ornament\":\"[{\\\"201\\\":\\\"-1\\\"},{\\\"204\\\":\\\"81\\\"}]\"}";

    /// <summary>A fresh MainScene, as the app opens it after a login or a logout.</summary>
    internal static MainScene EnterMainScene()
    {
        Game.Launch();
        // Scene 10 comes before scene 4, as after a logout, so MainScene is built from scratch
        // each time.
        Game.Receive("RepEnterScene", "{\"sceneId\":10}");
        Game.Receive("RepEnterScene", "{\"sceneId\":4}");
        // After the second RepEnterScene, SceneBase.Instance holds the scene just entered.
        return (MainScene)SceneBase.Instance;
    }

    /// <summary>MainScene with the role the app sends after it (RepSavePlayerModel), loaded.</summary>
    internal static MainScene EnterWithRole(string model)
    {
        MainScene scene = EnterMainScene();
        Game.Receive("RepSavePlayerModel", model);
        return scene;
    }

    /// <summary>The last message sent to the app, as "NAME PAYLOAD".</summary>
    internal static string Last()
    {
        // Sent keeps messages in send order; with nothing sent, the index is -1 and the List
        // indexer throws.
        return Game.Sent[Game.Sent.Count - 1];
    }

    private static bool Shown(string path)
    {
        // GameObject.Find returns only active objects, so this means present and active, not just
        // present.
        return GameObject.Find(Main + path) != null;
    }

    [Fact]
    public void SavedModelBuildsTheBodyBehindTheSilhouetteThenRedressesItAndMergesThePacks()
    {
        MainScene scene = EnterMainScene();
        // Entering scene 4 alone sends OnLoadedEnd, and before any model arrives the silhouette is
        // off.
        Assert.Equal("{\"sceneId:\": 4}", Game.LastSent("OnLoadedEnd"));
        MeshRenderer silhouette = GameObject.Find("jianying").GetComponent<MeshRenderer>();
        Assert.False(silhouette.enabled);

        // Parts not downloaded yet, as on a first start.
        DownloadMng.Instance.mResourceWWWs.Clear();
        // The model is passed as a full message text, so it goes through MessageMng's parsing and
        // dispatch. While its parts download, the body stays inactive, the silhouette shows, and
        // ReqCheakPacks is sent with an empty payload.
        MessageMng.Instance.OnMessageRecieved("{\"RepSavePlayerModel\": " + Girl + "}");
        Assert.False(scene.mBody.activeSelf);
        Assert.True(silhouette.enabled);
        Assert.Equal("ReqCheakPacks ", Last());
        // Two seconds of engine time let the downloads finish; the body then replaces the
        // silhouette.
        EngineHost.RunSeconds(2);
        GameObject body = GameObject.Find("girl(Clone)");
        Assert.True(body == scene.mBody && !silhouette.enabled);
        // Hair 79 comes from the hair field and necklace81 from ornament slot 204; clothes 78 hide
        // the belly mesh.
        Assert.NotNull(body.transform.Find("hair/hair79"));
        Assert.NotNull(body.transform.Find("Necklace/necklace81"));
        Assert.False(body.transform.Find("belly").gameObject.activeSelf);

        // A second model redresses the same body object: hair 79 gives way to 90, the necklace
        // goes because the ornament is absent, and clothes 92 are equipped.
        Game.Receive("RepSavePlayerModel", "{\"roleSex\":1,\"hair\":90,\"clothes\":92}");
        Assert.True(body == GameObject.Find("girl(Clone)"));
        Assert.NotNull(body.transform.Find("hair/hair90"));
        Assert.Null(body.transform.Find("hair/hair79"));
        Assert.Null(body.transform.Find("Necklace"));
        Assert.True(body.transform.Find("belly").gameObject.activeSelf == false && AvatarUtils.HasEquip(92));

        // Pack items and worn items are merged per type: Hair gets pack 79, then worn 90, giving
        // [79, 90]. UpBody gets only worn 92. Element type 105 files 82 under Shoe, and no shoe is
        // worn.
        Game.Receive("RepPacksInfo", "[{\"elementType\":101,\"elementId\":79},{\"elementType\":105,\"elementId\":82}]");
        Dictionary<RoleDataMng.PacksType, List<int>> packs = RoleDataMng.Instance.gRolePacksDic;
        Assert.Equal(new[] { 79, 90 }, packs[RoleDataMng.PacksType.Hair]);
        Assert.Equal(new[] { 92 }, packs[RoleDataMng.PacksType.UpBody]);
        Assert.Equal(new[] { 82 }, packs[RoleDataMng.PacksType.Shoe]);
    }

    [Fact]
    public void AModelWithoutRoleSexOrWithAnEmptyOrnamentDressesWhatItNames()
    {
        EnterMainScene();
        // No roleSex on a first call: no body is built, and nothing is left half done.
        Assert.DoesNotContain("Exception", Game.LogOf(() => Game.Receive("RepSavePlayerModel", "{\"hair\":79}")));
        // An empty ornament string still lets the named hair be dressed.
        Game.Receive("RepSavePlayerModel", "{\"roleSex\":1,\"hair\":79,\"ornament\":\"\"}");
        Assert.NotNull(GameObject.Find("girl(Clone)/hair/hair79"));
        int packRequests = Game.CountSent("ReqCheakPacks");
        Game.Receive("RepSavePlayerModel", "{\"roleSex\":1,\"hair\":90,\"ornament\":\"\"}");
        Assert.NotNull(GameObject.Find("girl(Clone)/hair/hair90"));
        // Each later model sends exactly one more ReqCheakPacks.
        Assert.Equal(packRequests + 1, Game.CountSent("ReqCheakPacks"));
    }

    [Fact]
    public void MainPanelButtonsSendTheirRequestsAnimateSwitchPanelsAndKeepTheBackground()
    {
        MainScene scene = EnterMainScene();
        Game.Click(Main + "AnimBtn");
        // With no role loaded yet, AnimBtn sends nothing, so the last message is still
        // OnLoadedEnd.
        Assert.StartsWith("OnLoadedEnd", Last());
        Game.Receive("RepSavePlayerModel", Girl);
        Game.Click(Main + "AnimBtn");
        // Once a role is loaded, AnimBtn asks for scene 11.
        Assert.Equal("ReqEnterScene 11", Last());
        Game.Click(Main + "DialogBtn");
        Assert.Equal("ReqFriendsList ", Last());
        Game.Click(Main + "BookBtn");
        Assert.Equal("ReqReadCartoon ", Last());
        Game.Click(Main + "RandomBtn");
        // RandomBtn sets the body's "show" parameter to a value from 1 to 5, and ShyBtn sets
        // "face" to 3.
        Assert.InRange((int)Game.AnimatorParameter(scene.mBody, "show"), 1, 5);
        Game.Click(Main + "ShyBtn");
        Assert.Equal(3, Game.AnimatorParameter(scene.mBody, "face"));

        Game.Click(Main + "SceneBtn");
        // SceneBtn saves its choice under the PlayerPrefs key "bg", and the Plane material is
        // named bg_0 plus that index.
        string background = "bg_0" + PlayerPrefs.GetInt("bg");
        Assert.Equal(background, GameObject.Find("Plane").GetComponent<MeshRenderer>().material.name);

        // The body is moved to x = -1 first, so the later check proves that returning to scene 4
        // puts it back at x = 0.
        scene.mBody.transform.position = Vector3.left;
        Game.Click(Main + "SettingBtn");
        // SettingBtn hides the main panel and opens FigurePanel; entering scene 4 reverses both.
        Assert.False(Shown(""));
        Assert.NotNull(GameObject.Find("UI Root/Camera/FigurePanel"));
        Game.Receive("RepEnterScene", "{\"sceneId\":4}");
        Assert.True(Shown("") && GameObject.Find("UI Root/Camera/FigurePanel") == null);
        Assert.Equal(0f, scene.mBody.transform.position.x);

        UISprite top = UIControl.Instance.GetPanel("FigurePanel").transform.Find("Top").GetComponent<UISprite>();
        // The Top sprite is changed by hand, so the check after scene 8 proves that entering it
        // resets the name.
        top.spriteName = "other";
        Game.Receive("RepEnterScene", "{\"sceneId\":8}");
        Assert.Equal("形象控件@2x", top.spriteName);

        // The background is read again after a fresh entry, so the choice outlasts a logout.
        EnterMainScene();
        Assert.Equal(background, GameObject.Find("Plane").GetComponent<MeshRenderer>().material.name);
    }

    [Fact]
    public void TutorialStepsHideTheHintsOpenTheTeachBubbleAndAreRememberedOnTheNextStart()
    {
        // Both flags start false, as on a first start: the hints show and the directional light is
        // off.
        TeachManager.mMainTeach = false;
        TeachManager.mFirstBubble = false;
        EnterWithRole(Girl);
        Light light = GameObject.Find("Directional light").GetComponent<Light>();
        Assert.True(Shown("SettingTeachSprite") && Shown("TeachButton") && !light.enabled);

        // TeachButton hides all three hint objects.
        Game.Click(Main + "TeachButton");
        Assert.False(Shown("SettingTeachSprite") || Shown("RandomTeachSprite") || Shown("TeachButton"));
        // The book hint sends ReqReadCartoon, turns the light on, and shows TeachBtn's sprite and
        // the teach label.
        Game.Click(Main + "TeachButton2/BookTeachSprite2");
        Assert.Equal("ReqReadCartoon ", Last());
        Assert.True(light.enabled && Shown("TeachBtn/Sprite") && Shown("Anchor/TeachLabel") && !Shown("TeachButton2"));
        Game.Click(Main + "TeachBtn");
        Assert.Equal("ReqTeachMode ", Last());
        // After TeachBtn, both flags are written as true to TeachConfig.json under Game.DataPath.
        JObject config = JObject.Parse(File.ReadAllText(Path.Combine(Game.DataPath, "TeachConfig.json")));
        Assert.True((bool)config["mMainTeach"] && (bool)config["mFirstBubble"]);

        // On the next start the saved flags keep every hint hidden and the light on.
        EnterMainScene();
        Assert.False(Shown("SettingTeachSprite") || Shown("TeachButton") || Shown("TeachBtn"));
        Assert.True(GameObject.Find("Directional light").GetComponent<Light>().enabled);
    }

    [Fact]
    public void FriendBubbleShowsWithAFaceMarksTheDialogAndSendsTheSenderWhenTapped()
    {
        EnterWithRole(Girl);
        string icon = Path.Combine(Game.DataPath, "face.png");
        // A file exists at the icon path, so the bubble uses it and not a default face.
        File.WriteAllText(icon, "png");
        Game.Receive("ReqFriendtalkmsg", "{\"easemobUsername\":\"u1\",\"Iconpath\":\"" + icon.Replace("\\", "/") + "\",\"Message\":\"hi\",\"sex\":\"0\"}");
        UITexture face = GameObject.Find(Main + "FriendTalk/Icon").GetComponent<UITexture>();
        Assert.Equal("hi", GameObject.Find(Main + "FriendTalk/FriendLabel").GetComponent<UILabel>().text);
        Assert.DoesNotContain("default", face.mainTexture.name ?? "");
        // A new bubble also enables the Tipmsg mark on DialogBtn and plays the clip checked on
        // SoundManager.
        Assert.True(GameObject.Find(Main + "DialogBtn/Tipmsg").GetComponent<UISprite>().enabled);
        Assert.Equal("Sound/好友新消息", GameObject.Find("SoundManager").GetComponent<AudioSource>().clip.name);
        // After 8.5 seconds of engine time the bubble is gone.
        EngineHost.RunSeconds(8.5f);
        Assert.False(Shown("FriendTalk"));

        // An empty path gives the male default face for sex "0", and a path with no file gives the
        // female default for sex "1".
        Game.Receive("ReqFriendtalkmsg", "{\"easemobUsername\":\"u2\",\"Iconpath\":\"\",\"Message\":\"hi\",\"sex\":\"0\"}");
        Assert.Equal("default_male@2x", GameObject.Find(Main + "FriendTalk/Icon").GetComponent<UITexture>().mainTexture.name);
        Game.Receive("ReqFriendtalkmsg", "{\"easemobUsername\":\"u3\",\"Iconpath\":\"/no/such/face.png\",\"Message\":\"hi\",\"sex\":\"1\"}");
        Assert.Equal("default_female@2x", GameObject.Find(Main + "FriendTalk/Icon").GetComponent<UITexture>().mainTexture.name);
        // Tapping the bubble sends the latest sender, u3, under RepFriendtalkmsg and hides both
        // the bubble and the mark.
        Game.Click(Main + "FriendTalk");
        Assert.Equal("u3", Game.LastSent("RepFriendtalkmsg"));
        Assert.False(Shown("FriendTalk") || GameObject.Find(Main + "DialogBtn/Tipmsg").GetComponent<UISprite>().enabled);
    }

    [Fact]
    public void RobotSpeechShowsOnlyAfterTheTutorialWithAnAnimationAndHidesAfterTenSeconds()
    {
        MainScene scene = EnterWithRole(Girl);
        TeachManager.mMainTeach = false;
        // While mMainTeach is false, robot speech shows nothing.
        Game.Receive("RepRobotSpeak", "{\"content\":\"早上好\"}");
        Assert.False(Shown("Anchor/TeachLabel"));

        TeachManager.mMainTeach = true;
        TeachManager.mFirstBubble = true;
        Game.Receive("RepRobotSpeak", "{\"content\":\"早上好\"}");
        Assert.Equal("早上好", GameObject.Find(Main + "Anchor/TeachLabel").GetComponent<UILabel>().text);
        // The speech shows TeachBtn without its Sprite child and starts a "show" animation from 1
        // to 5.
        Assert.True(Shown("TeachBtn") && !Shown("TeachBtn/Sprite"));
        Assert.InRange((int)Game.AnimatorParameter(scene.mBody, "show"), 1, 5);
        // By 8.5 seconds of engine time both the label and TeachBtn are hidden.
        EngineHost.RunSeconds(8.5f);
        Assert.False(Shown("Anchor/TeachLabel") || Shown("TeachBtn"));
    }

    [Fact]
    public void BubbleAndSpeechTextsAreCutAfterTwentyAndFortySevenCharacters()
    {
        EnterWithRole(Girl);
        TeachManager.mMainTeach = true;
        TeachManager.mFirstBubble = true;
        // The array holds pairs of input and expected label. A bubble keeps 20 characters, so 21
        // 'b' become 20 'b' plus "...". Speech keeps 47, so 60 'd' become 47 'd' plus "...".
        string[] cases = { new string('a', 20), new string('a', 20), new string('b', 21), new string('b', 20) + "...",
                           new string('c', 47), new string('c', 47), new string('d', 60), new string('d', 47) + "..." };
        for (int i = 0; i < cases.Length; i += 2)
        {
            // The pairs at i = 0 and 2 go to the friend bubble; those at 4 and 6 go to robot
            // speech.
            bool bubble = i < 4;
            Game.Receive(bubble ? "ReqFriendtalkmsg" : "RepRobotSpeak", bubble
                ? "{\"easemobUsername\":\"u\",\"Iconpath\":\"\",\"Message\":\"" + cases[i] + "\",\"sex\":\"1\"}"
                : "{\"content\":\"" + cases[i] + "\"}");
            Assert.Equal(cases[i + 1], GameObject.Find(Main + (bubble ? "FriendTalk/FriendLabel" : "Anchor/TeachLabel")).GetComponent<UILabel>().text);
        }
    }

    [Fact]
    public void InteractiveModeHidesThePanelMovesTheCameraInAndTalksThenComesBack()
    {
        MainScene scene = EnterWithRole(Girl);
        // Scene 5 hides the panel, moves the camera to z = 4, starts a talk animation from 1 to 4
        // and turns random idles off.
        Game.Receive("RepEnterScene", "{\"sceneId\":5}");
        Assert.False(Shown(""));
        Assert.Equal(4f, Camera.main.transform.position.z, 3);
        Assert.InRange((int)Game.AnimatorParameter(scene.mBody, "talk"), 1, 4);
        Assert.False(RoleController.Instance.Israndon);

        // Scene 4 brings back the panel, camera z = 4.4 and random idles.
        Game.Receive("RepEnterScene", "{\"sceneId\":4}");
        Assert.True(Shown(""));
        Assert.Equal(4.4f, Camera.main.transform.position.z, 3);
        Assert.True(RoleController.Instance.Israndon);
    }

    [Fact]
    public void ScreenshotRequestsWriteTheirFilesAndOnlyTheFirstAnswers()
    {
        EnterMainScene();
        string shots = Path.Combine(Game.DataPath, "CaptureScreenshot");
        // The folder is removed first, so the existence checks prove that this run wrote the
        // files.
        if (Directory.Exists(shots))
        {
            Directory.Delete(shots, true);
        }
        int sent = Game.Sent.Count;
        // The unload shot writes its own file and sends nothing back.
        Game.Receive("ReqScreenShotUnload", "{}");
        Assert.True(File.Exists(Path.Combine(shots, "_image_unload_.png")));
        Assert.Equal(sent, Game.Sent.Count);
        // The app reads the file as soon as the answer comes.
        bool writtenWhenAnswered = false;
        // CurrentActivity is wrapped so each call to it records whether _image_.png already exists
        // at that moment, then passes the call on.
        System.Action<string, object[]> activity = EngineHost.CurrentActivity;
        EngineHost.CurrentActivity = (method, args) =>
        {
            writtenWhenAnswered |= File.Exists(Path.Combine(shots, "_image_.png"));
            activity(method, args);
        };
        try
        {
            Game.Receive("ReqScreenShot", "{}");
        }
        finally
        {
            // The original is restored in finally, so later tests get it back even if Receive
            // throws.
            EngineHost.CurrentActivity = activity;
        }
        Assert.True(writtenWhenAnswered);
        Assert.Equal("{\"path\": \"CaptureScreenshot/_image_.png\"}", Game.LastSent("RepScreenShot"));
    }

    [Fact]
    public void APartRequestedTwiceWhileDownloadingReachesBothAndAFailedDownloadIsTriedAgain()
    {
        List<string> got = new List<string>();
        DownloadMng.ResourceDelegate done = (obj, error) => got.Add(obj == null ? "none" : obj.name);
        // With the cache cleared, the first request really downloads.
        DownloadMng.Instance.mResourceWWWs.Clear();
        DownloadMng.Instance.startload("Res/Part/hair79", 1, done);
        // A second request for the same path while the first is still loading gets the same asset
        // in its own callback.
        DownloadMng.Instance.startload("Res/Part/hair79", 1, done);
        EngineHost.RunSeconds(1);
        Assert.Equal(new[] { "hair79", "hair79" }, got);

        got.Clear();
        // A missing part calls back with null. Asking again after the failure calls back again, so
        // each attempt gets its answer.
        DownloadMng.Instance.startload("Res/Part/no-such-part", 1, done);
        EngineHost.RunSeconds(1);
        DownloadMng.Instance.startload("Res/Part/no-such-part", 1, done);
        EngineHost.RunSeconds(1);
        Assert.Equal(new[] { "none", "none" }, got);
    }

    [Fact]
    public void EachRoleControllerPlaysItsOwnIdleAnimation()
    {
        // Two separate roles check that one controller's idle timer does not stand in for the
        // other's.
        GameObject[] roles = { new GameObject("first"), new GameObject("second") };
        foreach (GameObject role in roles)
        {
            role.AddComponent<Animator>();
            role.AddComponent<RoleController>();
        }
        // The first random idle comes after 25 seconds.
        EngineHost.RunSeconds(26);
        foreach (GameObject role in roles)
        {
            Assert.InRange((int)Game.AnimatorParameter(role, "show"), 1, 5);
            // Each role is destroyed so it does not stay in the scene for later tests.
            Object.Destroy(role);
        }
    }

    [Fact]
    public void AppDrivesTheRolesAnimationsAndTurn()
    {
        MainScene scene = EnterWithRole(Girl);
        Game.Receive("ReqPlayAnim", "{\"show\":3}");
        Assert.Equal(3, Game.AnimatorParameter(scene.mBody, "show"));
        Game.Receive("ReqManmachinetalkaction", "{}");
        Assert.InRange((int)Game.AnimatorParameter(scene.mBody, "talk"), 1, 4);
        // The rotate value is in radians: 1.5708 is about π/2, so the body turns to 90 degrees
        // about y, checked to 2 decimals.
        Game.Receive("ReqManmachinerotation", "{\"rotate\":1.5708}");
        Assert.Equal(90f, scene.mBody.transform.localEulerAngles.y, 2);
    }

    [Fact]
    public void MusicSwitchIsKeptAndTurnsTheMainCameraOffAndOn()
    {
        EnterMainScene();
        Camera camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        // musicon 0 sets audio power to 0 and disables the main camera; musicon 1 brings both
        // back.
        Game.Receive("RepMusicPlay", "{\"musicon\":0}");
        Assert.True(GlobalDefine.mAudioPower == 0 && !camera.enabled);
        Game.Receive("RepMusicPlay", "{\"musicon\":1}");
        Assert.True(GlobalDefine.mAudioPower == 1 && camera.enabled);
    }

    [Fact]
    public void CheckFindsNoChangeAChangedCountOrAChangedIdAndPutsEachPartInItsSlot()
    {
        MainScene scene = EnterWithRole(Girl);
        // Right after loading, equips match the model, so nothing has changed.
        scene.Check();
        Assert.False(scene.ischange);
        // An extra slot 30 changes the count. After it is removed, slot 14 holding 90 against the
        // loaded hair 79 changes an id.
        AvatarUtils.equips[30] = new AvatarUtils.EquipInfo { resId = 85, meshes = new List<GameObject>() };
        scene.Check();
        Assert.True(scene.ischange);
        AvatarUtils.equips.Remove(30);
        AvatarUtils.equips[14] = new AvatarUtils.EquipInfo { resId = 90, meshes = new List<GameObject>() };
        scene.Check();
        Assert.True(scene.ischange);

        AvatarUtils.equips.Clear();
        // Each row is a slot and its resId.
        int[,] worn = { { 14, 90 }, { 35, 89 }, { 34, 82 }, { 33, 78 }, { 36, 132 }, { 21, 83 }, { 25, 85 }, { 40, 424242 } };
        for (int i = 0; i < worn.GetLength(0); i++)
        {
            AvatarUtils.equips[worn[i, 0]] = new AvatarUtils.EquipInfo { resId = worn[i, 1], meshes = new List<GameObject>() };
        }
        scene.Check();
        // Game.Run drives the TakeaPhoto coroutine, which sends ReqSavePlayerModel.
        Game.Run(scene.TakeaPhoto());
        JObject saved = JObject.Parse(Game.LastSent("ReqSavePlayerModel"));
        // Slots 14, 35, 34, 33 and 36 fill hair, glove, shoe, clothes and trousers.
        Assert.Equal(new[] { 90, 89, 82, 78, 132 }, new[] { "hair", "glove", "shoe", "clothes", "trousers" }.Select(k => (int)saved[k]));
        JArray ornament = JArray.Parse((string)saved["ornament"]);
        Assert.Equal(11, ornament.Count);
        // Slot 21 fills ornament key 201 and slot 25 fills key 205; keys 202 to 204 have no item
        // and stay "-1".
        Assert.Equal(new[] { "83", "-1", "-1", "-1", "85" }, new[] { 0, 1, 2, 3, 4 }.Select(i => (string)ornament[i][(201 + i).ToString()]));
    }

    [Fact]
    public void PacksMergeAddsTheWornItemsSkipsEmptySlotsAndFilesOrnamentsByTheirSlot()
    {
        // Shoe 0, clothes -1, ornament 201 "-1" and 205 "0" are empty slots and must add no pack
        // entries.
        EnterWithRole("{\"roleSex\":1,\"hair\":79,\"glove\":89,\"shoe\":0,\"clothes\":-1,\"trousers\":80,\"ornament\":\"[{\\\"201\\\":\\\"-1\\\"},{\\\"204\\\":\\\"81\\\"},{\\\"205\\\":\\\"0\\\"}]\"}");
        Game.Receive("RepPacksInfo", "[{\"elementType\":101,\"elementId\":90},{\"elementType\":\"x\",\"elementId\":7},{\"elementType\":204,\"elementId\":83}]");
        Dictionary<RoleDataMng.PacksType, List<int>> packs = RoleDataMng.Instance.gRolePacksDic;
        // Pack items come before worn ones: hair [90, 79], neck ornaments [83, 81]. The element
        // type "x" files item 7 under key 0, worn glove 89 is filed under Glass_Ornament, and
        // trousers 80 under DownBody.
        Assert.Equal(new[] { 90, 79 }, packs[RoleDataMng.PacksType.Hair]);
        Assert.Equal(new[] { 7 }, packs[(RoleDataMng.PacksType)0]);
        Assert.Equal(new[] { 89 }, packs[RoleDataMng.PacksType.Glass_Ornament]);
        Assert.Equal(new[] { 80 }, packs[RoleDataMng.PacksType.DownBody]);
        Assert.Equal(new[] { 83, 81 }, packs[RoleDataMng.PacksType.Neck_Ornament]);
        Assert.False(packs.ContainsKey(RoleDataMng.PacksType.Shoe) || packs.ContainsKey(RoleDataMng.PacksType.UpBody));
        Assert.False(packs.ContainsKey(RoleDataMng.PacksType.Head_Ornament) || packs.ContainsKey(RoleDataMng.PacksType.Shouder_Ornament));
    }

    [Fact]
    public void LoadBodySkipsEmptyAndBadSlotsAndGivesADefaultHair()
    {
        // Only trousers 126 are usable here. Hair -1 falls back to 134, so only slots 14 and 17
        // are filled; the glove "x", shoe 0 and ornament "0" add nothing.
        MainScene scene = EnterWithRole("{\"roleSex\":0,\"hair\":-1,\"glove\":\"x\",\"shoe\":0,\"clothes\":-1,\"trousers\":126,\"ornament\":\"0\"}");
        GameObject body = GameObject.Find("boy(Clone)");
        Assert.True(body == scene.mBody && body.activeSelf);
        Assert.NotNull(body.transform.Find("hair/hair134"));
        Assert.Equal(new[] { 14, 17 }, new List<int>(AvatarUtils.equips.Keys).OrderBy(k => k));

        // For a girl, hair 0 falls back to 90, and the shoe "91a" is skipped, leaving only slot
        // 14.
        scene = EnterWithRole("{\"roleSex\":1,\"hair\":0,\"shoe\":\"91a\"}");
        Assert.NotNull(scene.mBody.transform.Find("hair/hair90"));
        Assert.Equal(new[] { 14 }, AvatarUtils.equips.Keys);
    }
}
