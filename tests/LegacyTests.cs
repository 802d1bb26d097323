/*
 * Opens older levels, panels and components directly and checks what they build and send.
 * OpenLevel goes through Game.Launch, enters scene 10, loads the named level with
 * EngineHost.LoadLevel and gives it two seconds. MaterialOf reads a skinned child's shared
 * material name. Outfit is a JSON fragment spliced into model messages, so tests can add fields
 * such as lv or roleSex. Component tests build an object by hand, run one frame and destroy it
 * afterwards.
 */
using System.Linq;
using LantaVio;
using LantaVio.Core;
using LantaVio.Message;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// J20: levels opened as the editor opens them (the host's `level`), panels opened by name and test
/// components placed on an object. Each starts after a logout, which clears the panels and the outfit.
/// </summary>
public class LegacyTests
{
    /// <summary>
    /// The parts appear on the body as hair11001, glove14001, shoes15001 and cloth12001.
    /// </summary>
    private const string Outfit = "\"hair\":11001,\"ornament\":14001,\"shoe\":15001,\"clothes\":12001";

    private static void OpenLevel(string name)
    {
        Game.Launch();
        Game.Receive("RepEnterScene", "{\"sceneId\":10}");
        EngineHost.LoadLevel(name);
        EngineHost.RunSeconds(2);
    }

    private static string MaterialOf(GameObject body, string mesh)
    {
        return body.transform.Find(mesh).GetComponent<SkinnedMeshRenderer>().sharedMaterial.name;
    }

    [Fact]
    public void InteractiveSceneBuildsTheSavedRoleFromTheLocalBundles()
    {
        OpenLevel("InteractiveScene");
        // InteractiveScene reports scene id 5.
        Assert.Equal("{\"sceneId:\": 5}", Game.LastSent("OnLoadedEnd"));

        // Sent again while the body downloads: one body is built.
        MessageMng.Instance.OnMessageRecieved("{\"RepSavePlayerModel\": {" + Outfit + "}}");
        // The first model goes straight to MessageMng with no time passing, and this one arrives
        // while the body loads. The Single check proves the two build one girl body, and the role
        // level 3 comes from this message.
        Game.Receive("RepSavePlayerModel", "{" + Outfit + ",\"lv\":3}");
        Assert.Single(EngineHost.Roots(), root => root.name == "girl(Clone)");
        GameObject body = GameObject.Find("girl(Clone)");
        Assert.NotNull(body.GetComponent<RoleController>());
        // The head's material takes the body's name and uses the PQ/PQ_Skin shader.
        Assert.Equal("girl(Clone)", MaterialOf(body, "head"));
        Assert.Equal("PQ/PQ_Skin", body.transform.Find("head").GetComponent<SkinnedMeshRenderer>().sharedMaterial.shader.name);
        Assert.NotNull(body.transform.Find("hair/hair11001"));
        Assert.NotNull(body.transform.Find("gloves/glove14001"));
        Assert.NotNull(body.transform.Find("shoes/shoes15001"));
        Assert.NotNull(body.transform.Find("cloth/cloth12001"));
        // hairY and hand are left inactive on this body.
        Assert.False(body.transform.Find("hairY").gameObject.activeSelf);
        Assert.False(body.transform.Find("hand").gameObject.activeSelf);
        Assert.Equal(3, SingletonObject<RoleDataMng>.Instance.RoleLevel);
        // The scene asks for packs with an empty payload.
        Assert.Equal("", Game.LastSent("ReqCheakPacks"));
    }

    [Fact]
    public void FigureSceneLoadsFigurePanelAndBuildsTheBoyWithHeadHairAndEyeMaterials()
    {
        OpenLevel("FigureScene");
        // FigureScene reports scene id 8 and loads FigurePanel.
        Assert.Equal("{\"sceneId:\": 8}", Game.LastSent("OnLoadedEnd"));
        Assert.NotNull(UIControl.Instance.GetPanel<FigurePanel>("FigurePanel"));

        FigureScene scene = Object.FindObjectOfType<FigureScene>();
        // roleSex given as the string "1" builds boy(Clone) and sets sex to 1. The head, hair and
        // eye meshes each get a cloned material.
        scene.CreatePlayer(JObject.Parse("{\"roleSex\":\"1\"," + Outfit + "}"));
        EngineHost.RunSeconds(2);
        GameObject body = GameObject.Find("boy(Clone)");
        Assert.Equal(1, scene.sex);
        Assert.Equal("head(Clone)", MaterialOf(body, "male_head-1"));
        Assert.Equal("hair(Clone)", MaterialOf(body, "male_hair-1"));
        Assert.Equal("eyes(Clone)", MaterialOf(body, "male_eyes-1"));
        Assert.Equal("boy(Clone)", MaterialOf(body, "head"));
        Assert.NotNull(body.transform.Find("cloth/cloth12001"));
        Assert.NotNull(body.transform.Find("shoes/shoes15001"));
        // The chest child is inactive on the boy.
        Assert.False(body.transform.Find("chest").gameObject.activeSelf);
    }

    [Fact]
    public void FigureSceneSavesTheWornPartsOnlyWhenTheyDifferFromTheLoadedOutfit()
    {
        OpenLevel("FigureScene");
        FigureScene scene = Object.FindObjectOfType<FigureScene>();
        // shoe -1 means the outfit has no shoe.
        scene.CreatePlayer(JObject.Parse("{\"roleSex\":\"0\",\"hair\":11001,\"shoe\":-1,\"clothes\":12001}"));
        EngineHost.RunSeconds(2);
        int saves = Game.CountSent("ReqSavePlayerModel");
        // When the worn parts match the loaded outfit, Check leaves ischange false and RoleCreat
        // sends no save.
        scene.Check();
        scene.RoleCreat();
        Assert.False(scene.ischange);
        Assert.Equal(saves, Game.CountSent("ReqSavePlayerModel"));
        // The loaded outfit names no ornament, so a worn one is a change.
        AvatarUtils.equips[18] = new AvatarUtils.EquipInfo { resId = 14001, meshes = new System.Collections.Generic.List<GameObject>() };
        // The entry at key 18 is added by hand and removed right after the check, so only this
        // Check sees it.
        scene.Check();
        Assert.True(scene.ischange);
        AvatarUtils.equips.Remove(18);

        // Hair 134 has no bundle where the re-dress looks: the loading stops, the cloth stays on
        // and the old outfit is still the one compared.
        scene.CreatePlayer(JObject.Parse("{\"roleSex\":\"0\",\"hair\":134,\"clothes\":-1}"));
        EngineHost.RunSeconds(2);
        Assert.NotNull(GameObject.Find("girl(Clone)/cloth/cloth12001"));
        scene.Check();
        Assert.False(scene.ischange);

        // The outfit now says no clothes while the cloth is still worn.
        scene.CreatePlayer(JObject.Parse("{\"roleSex\":\"0\",\"hair\":11001,\"clothes\":-1}"));
        EngineHost.RunSeconds(2);
        // The worn cloth against clothes -1 counts as a change, so RoleCreat saves the worn parts:
        // clothes 12001, hair 11001, shoe -1.
        scene.Check();
        scene.RoleCreat();
        Assert.True(scene.ischange);
        JObject saved = JObject.Parse(Game.LastSent("ReqSavePlayerModel"));
        Assert.Equal(12001, (int)saved["clothes"]);
        Assert.Equal(11001, (int)saved["hair"]);
        Assert.Equal(-1, (int)saved["shoe"]);

        // With no hair the shoes still load.
        scene.CreatePlayer(JObject.Parse("{\"roleSex\":\"0\",\"hair\":-1,\"shoe\":15001}"));
        EngineHost.RunSeconds(2);
        Assert.NotNull(GameObject.Find("girl(Clone)/shoes/shoes15001"));
    }

    [Fact]
    public void MainTestLoadsItsBodyFromTheLocalBundles()
    {
        OpenLevel("MainTest");
        GameObject body = GameObject.Find("girl(Clone)");
        Assert.NotNull(body.GetComponent<RoleController>());
        // MainTest's hairY material takes the body's name.
        Assert.Equal("girl(Clone)", MaterialOf(body, "hairY"));
    }

    [Fact]
    public void ARPanelDialogBtnFeedsTheMainSceneBackIntoMessageMng()
    {
        OpenLevel("InteractiveScene");
        UIControl.Instance.LoadPanel("ARPanel", "ARPanel");
        // SettingBtn only logs OnClickSettingBtn, while DialogBtn feeds the main scene back and
        // logs SceneId: 4.
        Assert.Contains("OnClickSettingBtn", Game.LogOf(() => Game.Click("UI Root/Camera/ARPanel/SettingBtn")));
        Assert.Contains("SceneId: 4", Game.LogOf(() => Game.Click("UI Root/Camera/ARPanel/DialogBtn")));
    }

    [Fact]
    public void InteractivePanelButtonsSendTheirRequestsAndAnimateTheRole()
    {
        OpenLevel("InteractiveScene");
        Game.Receive("RepSavePlayerModel", "{" + Outfit + "}");
        UIControl.Instance.LoadPanel("InteractivePanel", "InteractivePanel");
        // Each button is paired with the request it must send.
        string[,] requests = { { "DialogBtn", "ReqFriendsList" }, { "BookBtn", "ReqReadCartoon" }, { "SettingBtn", "ReqUserCenter" }, { "TeachBtn", "ReqTeachMode" } };
        for (int i = 0; i < requests.GetLength(0); i++)
        {
            int sent = Game.Sent.Count;
            Game.Click("UI Root/Camera/InteractivePanel/" + requests[i, 0]);
            // The first message after the click is checked, with an empty payload after the space.
            Assert.Equal(requests[i, 1] + " ", Game.Sent[sent]);
        }

        // AnimBtn waits only 0.1 seconds before the show parameter is read.
        Game.Click("UI Root/Camera/InteractivePanel/AnimBtn", 0.1f);
        Assert.InRange((int)Game.AnimatorParameter(GameObject.Find("girl(Clone)"), "show"), 1, 5);
        Assert.Contains("OnCLickSceneBtn", Game.LogOf(() => Game.Click("UI Root/Camera/InteractivePanel/SceneBtn")));
    }

    [Fact]
    public void LoginPanelGetsItsViewAndItsButtonsAnswerTaps()
    {
        OpenLevel("InteractiveScene");
        // Loading LoginPanel logs no error, and taps on NewGame and LoadGame send nothing to the
        // app.
        string log = Game.LogOf(() => UIControl.Instance.LoadPanel("LoginPanel", "LoginPanel"));
        Assert.DoesNotContain("Error", log);
        int sent = Game.Sent.Count;
        Game.Click("UI Root/Camera/LoginPanel/NewGame");
        Game.Click("UI Root/Camera/LoginPanel/LoadGame");
        Assert.Equal(sent, Game.Sent.Count);
    }

    [Fact]
    public void JsonTestLogsEachTopLevelKey()
    {
        Game.Launch();
        GameObject holder = new GameObject("JsonTest");
        string log = Game.LogOf(() =>
        {
            holder.AddComponent<JsonTest>();
            // JsonTest logs its keys on its first frame, so one frame inside LogOf is enough.
            EngineHost.RunFrames(1);
        });
        Assert.Contains("dk - {", log);
        Assert.Contains("\"sex\": 1", log);
        Object.Destroy(holder);
    }

    [Fact]
    public void MeshtestMergesItsChildrenIntoOneRendererWithTheFirstMaterial()
    {
        Game.Launch();
        GameObject model = new GameObject("Model");
        // Each part has its own material, its own transform as its only bone and one bone weight
        // at index 0.
        SkinnedMeshRenderer[] parts = new SkinnedMeshRenderer[2];
        for (int i = 0; i < parts.Length; i++)
        {
            GameObject part = new GameObject("part" + i);
            part.transform.parent = model.transform;
            parts[i] = part.AddComponent<SkinnedMeshRenderer>();
            parts[i].materials = new[] { Resources.Load<Material>("Meshtest/material" + i) };
            parts[i].bones = new[] { part.transform };
            parts[i].sharedMesh.boneWeights = new[] { new BoneWeight() };
        }

        model.AddComponent<Meshtest>();
        EngineHost.RunFrames(1);
        SkinnedMeshRenderer merged = model.GetComponent<SkinnedMeshRenderer>();
        Assert.Equal(new[] { parts[0].sharedMaterial }, merged.materials);
        // Bones are concatenated in child order.
        Assert.Equal(new[] { parts[0].transform, parts[1].transform }, merged.bones);
        // The second part's weights point at its own bone, the second in the merged list.
        Assert.Equal(new[] { 0, 1 }, merged.sharedMesh.boneWeights.Select(w => w.boneIndex0));
        // Only the first material is kept, so the merged mesh has one submesh.
        Assert.Equal(1, merged.sharedMesh.subMeshCount);
        Object.Destroy(model);
    }

    [Fact]
    public void PlaneAchKeepsItsPlaneScaleOnAPortraitScreen()
    {
        Game.Launch();
        GameObject plane = new GameObject("Plane");
        plane.AddComponent<PlaneAch>();
        EngineHost.RunFrames(1);
        // One frame is enough for PlaneAch to set this scale.
        Assert.Equal(new Vector3(0.48f, 0.48f, 0.82f), plane.transform.localScale);
        Object.Destroy(plane);
    }
}
