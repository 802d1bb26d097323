using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One engine for the whole run, driven as the host drives it: the launch runs once on a fresh
/// persistent folder; the messages the game sends to the app and the engine's log are recorded.
/// </summary>
public static class Game
{
    public static readonly List<string> Sent = new List<string>();
    public static readonly StringWriter Log = new StringWriter();
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>UpdateGamePanel's file count when the launch ended (later scenes hide or unload the panel).</summary>
    public static readonly string LaunchCount;

    static Game()
    {
        Console.SetError(Log);
        EngineHost.PersistentDataPath = DataPath;
        // A tutorial record the launch must read; no resources are there yet.
        File.WriteAllText(Path.Combine(DataPath, "TeachConfig.json"), "{\"mFirstBubble\": true}");
        EngineHost.CurrentActivity = (method, args) =>
        {
            if (method == "onMessageRecieved")
            {
                Sent.Add(args[0] + " " + args[1]);
            }
        };
        EngineHost.LoadLevel("LaunchScene");
        EngineHost.RunSeconds(10);
        LaunchCount = GameObject.Find("UI Root/Camera/UpdateGamePanel/GameObjDown/LabelCount").GetComponent<UILabel>().text;
    }

    /// <summary>Makes sure the launch has run.</summary>
    public static void Launch()
    {
    }

    /// <summary>What the engine logged while the action ran.</summary>
    public static string LogOf(Action action)
    {
        int start = Log.GetStringBuilder().Length;
        action();
        return Log.GetStringBuilder().ToString(start, Log.GetStringBuilder().Length - start);
    }

    /// <summary>Sends a message as the native app does (UnitySendMessage to the MessageMng object).</summary>
    public static void Receive(string name, string json)
    {
        GameObject.Find("MessageMng").transform.SendMessage("OnMessageRecieved", "{\"" + name + "\": " + json + "}");
        EngineHost.RunSeconds(2);
    }

    /// <summary>A tap on the widget at path, as the host's click does; then that much game time passes.</summary>
    public static void Click(string path, float seconds = 2)
    {
        GameObject target = GameObject.Find(path);
        Assert.True(target != null, "nothing to click at " + path);
        UIEventListener.Get(target).onClick(target);
        EngineHost.RunSeconds(seconds);
    }

    /// <summary>The payload of the last message of that name sent to the app, or null.</summary>
    public static string LastSent(string name)
    {
        string found = Sent.FindLast(m => m.StartsWith(name + " "));
        return found == null ? null : found.Substring(name.Length + 1);
    }

    /// <summary>How many messages of that name have been sent to the app.</summary>
    public static int CountSent(string name)
    {
        return Sent.FindAll(m => m.StartsWith(name + " ")).Count;
    }

    /// <summary>An item row's tag: its sprite while shown, else "seen" (the rule InitRolePanel and FigurePanel share).</summary>
    public static string TagState(string itemPath)
    {
        UISprite tag = GameObject.Find(itemPath + "/Tag").GetComponent<UISprite>();
        return tag.enabled ? tag.spriteName : "seen";
    }

    /// <summary>Runs a coroutine on a scene object to its end.</summary>
    public static void Run(IEnumerator routine)
    {
        GameObject runner = new GameObject("TestRunner");
        runner.AddComponent<LoadMainScene>().StartCoroutine(routine);
        EngineHost.RunSeconds(5);
        UnityEngine.Object.Destroy(runner);
    }

    /// <summary>The value the role's Animator parameter was last set to (the stand-in records them), or null.</summary>
    public static object AnimatorParameter(GameObject role, string name)
    {
        FieldInfo field = typeof(Animator).GetField("parameters", BindingFlags.Instance | BindingFlags.NonPublic);
        object value;
        return ((Dictionary<string, object>)field.GetValue(role.GetComponent<Animator>())).TryGetValue(name, out value) ? value : null;
    }

    public static string ServerPath(string name)
    {
        return Path.Combine(EngineHost.ProjectPath, "Assets", "AssetBundles", name);
    }
}
