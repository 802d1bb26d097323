/*
 * Checks MessageMng and scene switching: each top-level property of a message text goes to the
 * handler registered under its name, in order. Unknown names and text that isn't JSON are logged
 * without calling any handler, and a RepEnterScene with no sceneId logs an error and keeps the
 * current scene.
 */
using System.Collections.Generic;
using LantaVio.Message;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class MessageTests
{
    [Fact]
    public void EachPropertyGoesToItsHandlerAndUnknownNamesAndBadTextAreLogged()
    {
        Game.Launch();
        List<string> got = new List<string>();
        MessageMng.Instance.RegisterHandler("TestFirst", token => got.Add("first " + token["a"]));
        MessageMng.Instance.RegisterHandler("TestSecond", token => got.Add("second " + token));

        // The unknown name between the two known ones does not stop the second from being handled.
        string log = Game.LogOf(() => MessageMng.Instance.OnMessageRecieved("{\"TestFirst\": {\"a\": 1}, \"TestUnknown\": {}, \"TestSecond\": 7}"));
        Assert.Equal(new[] { "first 1", "second 7" }, got);
        Assert.Contains("TestUnknown", log);

        log = Game.LogOf(() => MessageMng.Instance.OnMessageRecieved("not json"));
        Assert.Contains("not json", log);
        // The bad text reaches no handler, so the count stays at the two earlier calls.
        Assert.Equal(2, got.Count);
    }

    [Fact]
    public void EnterSceneLoadsTheLevelAndABadSceneIdIsLoggedAndChangesNothing()
    {
        Game.Launch();
        Game.Receive("RepEnterScene", "{\"sceneId\":1}");
        LoginScene scene = Object.FindObjectOfType<LoginScene>();
        Assert.NotNull(scene);

        string log = Game.LogOf(() => Game.Receive("RepEnterScene", "{}"));
        Assert.Contains("Error", log);
        // The same LoginScene object is still found, so the bad message loaded no level.
        Assert.True(scene == Object.FindObjectOfType<LoginScene>());
    }
}
