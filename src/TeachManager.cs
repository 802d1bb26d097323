using System;
using System.IO;
using Newtonsoft.Json.Linq;

/// <summary>
/// Tutorial progress, kept in DataPath/TeachConfig.json as
/// {"mMainTeach": false, "mFirstBubble": false, "mChangeClothTeach": false, "mFriendEquipmentTeach": false}.
/// Each flag is true once its tutorial step is done (seen); a fresh user has no file, so all are
/// false and every tutorial shows.
/// </summary>
public static class TeachManager
{
    private const string ConfigFile = "TeachConfig.json";

    /// <summary>Main screen hint bubbles and tutorial buttons done.</summary>
    public static bool mMainTeach = false;
    /// <summary>Intimacy (teach) bubble tapped once.</summary>
    public static bool mFirstBubble = false;
    /// <summary>Role creation dress-up tutorial done.</summary>
    public static bool mChangeClothTeach = false;
    /// <summary>Friend scene equipment tutorial done.</summary>
    public static bool mFriendEquipmentTeach = false;

    private static string ConfigPath
    {
        get { return BundleManager.DataPath + ConfigFile; }
    }

    /// <summary>
    /// Loads the flags; a missing file or key keeps the current value.
    /// </summary>
    public static void ReadConfigFile()
    {
        if (!File.Exists(ConfigPath))
        {
            return;
        }
        try
        {
            JObject config = JObject.Parse(File.ReadAllText(ConfigPath));
            mMainTeach = ReadFlag(config, "mMainTeach", mMainTeach);
            mFirstBubble = ReadFlag(config, "mFirstBubble", mFirstBubble);
            mChangeClothTeach = ReadFlag(config, "mChangeClothTeach", mChangeClothTeach);
            mFriendEquipmentTeach = ReadFlag(config, "mFriendEquipmentTeach", mFriendEquipmentTeach);
        }
        catch (Exception ex)
        {
            LogManager.Log("TeachManager: " + ConfigFile + ": " + ex.Message, LogType.Error);
        }
    }

    /// <summary>
    /// Marks the named flag done (callers pass the flag just finished, e.g. "mMainTeach") and
    /// saves all four flags.
    /// </summary>
    public static void WriteConfigFile(string doneFlag)
    {
        switch (doneFlag)
        {
            case "mMainTeach": mMainTeach = true; break;
            case "mFirstBubble": mFirstBubble = true; break;
            case "mChangeClothTeach": mChangeClothTeach = true; break;
            case "mFriendEquipmentTeach": mFriendEquipmentTeach = true; break;
        }
        JObject config = new JObject();
        config["mMainTeach"] = mMainTeach;
        config["mFirstBubble"] = mFirstBubble;
        config["mChangeClothTeach"] = mChangeClothTeach;
        config["mFriendEquipmentTeach"] = mFriendEquipmentTeach;
        try
        {
            File.WriteAllText(ConfigPath, config.ToString());
            LogManager.Log("TeachManager: " + doneFlag + " done", LogType.Normal);
        }
        catch (Exception ex)
        {
            LogManager.Log("TeachManager: " + ConfigFile + ": " + ex.Message, LogType.Error);
        }
    }

    private static bool ReadFlag(JObject config, string key, bool current)
    {
        JToken token = config[key];
        return null == token ? current : (bool)token;
    }
}
