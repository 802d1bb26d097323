/*
 * Runs the AR page end to end through Game's message and click helpers. EnterAR launches, enters
 * scene 10, optionally sends a saved model, enters scene 11 and returns the ARScene found there.
 * Tests then call OnTrackerUpdate directly on the target's trackable behaviour and check both the
 * message sent to the app and whether the target's renderers are enabled. Shown reduces every
 * renderer state under a target to its distinct values, so a one-element array means all of them
 * agree.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;

public class ARTests
{
    /// <summary>After a logout no saved model is known; then the app may send one and opens the AR page.</summary>
    private static ARScene EnterAR(string savedModel)
    {
        Game.Launch();
        // Scene 10 comes first so each entry starts from the logged-out state; with a null model
        // nothing is sent before scene 11.
        Game.Receive("RepEnterScene", "{\"sceneId\":10}");
        if (savedModel != null)
        {
            Game.Receive("RepSavePlayerModel", savedModel);
        }
        Game.Receive("RepEnterScene", "{\"sceneId\":11}");
        return UnityEngine.Object.FindObjectOfType<ARScene>();
    }

    /// <summary>
    /// Distinct turns the flags into [false] for all hidden, [true] for all shown, a two-element
    /// array for a mix and an empty array for a target with no renderers; the true argument also
    /// counts renderers on inactive children.
    /// </summary>
    private static bool[] Shown(GameObject target)
    {
        return target.GetComponentsInChildren<Renderer>(true).Select(r => r.enabled).Distinct().ToArray();
    }

    [Fact]
    public void SavedRoleStandsOnTheTargetWhileItIsTrackedAndPosesAndIsPhotographed()
    {
        EnterAR("{\"roleSex\":1,\"hair\":79,\"clothes\":92,\"ornament\":\"[{\\\"204\\\":\\\"81\\\"}]\"}");
        // The key "sceneId:" keeps its colon inside the quotes, so the string has to match the
        // game's message exactly.
        Assert.Equal("OnLoadedEnd {\"sceneId:\": 11}", Game.Sent.Last());
        GameObject target = GameObject.Find("ImageTarget");
        // The role is spawned as a child of ImageTarget, so it is looked up under the target and
        // not from the root.
        Transform role = target.transform.Find("girl(Clone)");
        Assert.NotNull(role.Find("hair/hair79"));
        // The ornament field is a JSON string holding slot-to-id pairs; slot 204 with id 81 turns
        // up as necklace81 under Necklace.
        Assert.NotNull(role.Find("Necklace/necklace81"));
        // Before any tracking event, every renderer under the target is disabled.
        Assert.Equal(new[] { false }, Shown(target));

        // TRACKED counts as found, so the app is told Found and every renderer is enabled;
        // NOT_FOUND then reverses both.
        target.GetComponent<ImageTargetBehaviour>().OnTrackerUpdate(TrackableBehaviour.Status.TRACKED);
        Assert.Equal("ReqTrackingState Found", Game.Sent.Last());
        Assert.Equal(new[] { true }, Shown(target));
        target.GetComponent<ImageTargetBehaviour>().OnTrackerUpdate(TrackableBehaviour.Status.NOT_FOUND);
        Assert.Equal("ReqTrackingState Lost", Game.Sent.Last());
        Assert.Equal(new[] { false }, Shown(target));

        // Pose 3 puts layer 0 of the role's animator into the state Pose03.
        Game.Receive("RepARPagePose", "{\"pose\":3}");
        Assert.True(role.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Pose03"));
        Game.Receive("RepGetPoseNum", "{}");
        // The app's pose-count request is answered with the payload "5".
        Assert.Equal("5", Game.LastSent("ReqGetPoseNum"));
        string shot = Path.Combine(Game.DataPath, "CaptureScreenshot", "ARpictrue.png");
        Game.Receive("RepARPageScreenShot", "{}");
        Assert.True(File.Exists(shot));
        // The reported path joins DataPath and the file name with forward slashes, while the
        // existence check above uses Path.Combine.
        Assert.Equal("{\"path\": \"" + Game.DataPath + "/CaptureScreenshot/ARpictrue.png\"}", Game.LastSent("ReqARPageScreenShotSuccess"));
    }

    [Fact]
    public void WithNoSavedModelTheTargetStaysEmpty()
    {
        // LogOf captures the engine's error stream for the whole entry, so this proves a missing
        // model adds no child renderers and writes no error text.
        string log = Game.LogOf(() => EnterAR(null));
        Assert.Empty(GameObject.Find("ImageTarget").GetComponentsInChildren<Renderer>(true));
        Assert.DoesNotContain("Error", log);
    }

    [Fact]
    public void OnlyDetectedTrackedAndExtendedTrackedCountAsFound()
    {
        Game.Launch();
        // The target is built by hand: the trackable, DefaultTrackableEventHandler and one child
        // renderer, with one frame run before the first status is sent.
        GameObject target = new GameObject("TestTarget");
        ImageTargetBehaviour trackable = target.AddComponent<ImageTargetBehaviour>();
        target.AddComponent<DefaultTrackableEventHandler>();
        Renderer content = new GameObject("content").AddComponent<MeshRenderer>();
        content.transform.parent = target.transform;
        EngineHost.RunFrames(1);

        // Every Status value is sent in declaration order. Only DETECTED, TRACKED and
        // EXTENDED_TRACKED give Found and an enabled renderer; UNKNOWN, NOT_FOUND and UNDEFINED
        // give Lost and a disabled renderer.
        foreach (TrackableBehaviour.Status status in Enum.GetValues(typeof(TrackableBehaviour.Status)))
        {
            trackable.OnTrackerUpdate(status);
            bool found = status == TrackableBehaviour.Status.DETECTED || status == TrackableBehaviour.Status.TRACKED
                || status == TrackableBehaviour.Status.EXTENDED_TRACKED;
            Assert.Equal("ReqTrackingState " + (found ? "Found" : "Lost"), Game.Sent.Last());
            Assert.Equal(found, content.enabled);
        }
        // Destroying the target keeps it out of later tests, which share the same engine.
        UnityEngine.Object.Destroy(target);
    }

    [Fact]
    public void TwoPlayersFromResourcesTakeTheirPartsAndTheActiveSideStandsOut()
    {
        ARScene scene = EnterAR(null);
        // Each player is given as an id and a list of part ids; one second passes so the parts can
        // load from resources.
        scene.CreatePlayers(1000010000, new[] { 90, 92 }, 2000020000, new[] { 134 });
        EngineHost.RunSeconds(1);

        Transform target = GameObject.Find("ImageTarget").transform;
        Assert.NotNull(target.Find("LeftRole/hair/hair90"));
        Assert.NotNull(target.Find("LeftRole/incloth/top92"));
        Assert.NotNull(target.Find("RightRole/hair/hair134"));
        // Passing false with 3 highlights the right role at x scale 1.03 and leaves the left at 1;
        // passing true then moves the highlight to the left. Scales are compared to 3 decimals.
        scene.SetActivePlayer(false, 3);
        Assert.Equal(1.03f, target.Find("RightRole").localScale.x, 3);
        Assert.Equal(1f, target.Find("LeftRole").localScale.x, 3);
        scene.SetActivePlayer(true, 0);
        Assert.Equal(1.03f, target.Find("LeftRole").localScale.x, 3);
    }
}
