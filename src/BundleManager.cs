using System;
using System.IO;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Where resources come from and go to. HttpPath is the resource server, read from the
/// "HttpPath" entry of StreamingAssets/setting.json: a URL, or a path relative to StreamingAssets
/// that is turned into a file:// URL (e.g. "../AssetBundles/" gives file:///.../Assets/AssetBundles/).
/// RawPath is the StreamingAssets folder and DataPath the persistent data folder; all end in "/".
/// </summary>
public static class BundleManager
{
    private const string SettingFile = "setting.json";

    // The setting is read again only when the StreamingAssets folder changes.
    private static string _httpPathFrom;
    private static string _httpPath;

    public static string HttpPath
    {
        get
        {
            string root = Application.streamingAssetsPath;
            if (_httpPathFrom != root)
            {
                _httpPath = ReadHttpPath(root);
                _httpPathFrom = root;
            }
            return _httpPath;
        }
    }

    public static string RawPath
    {
        get { return Application.streamingAssetsPath + "/"; }
    }

    public static string DataPath
    {
        get { return Application.persistentDataPath + "/"; }
    }

    /// <summary>
    /// Empty (logged) when the setting cannot be read.
    /// </summary>
    private static string ReadHttpPath(string root)
    {
        try
        {
            string value = (string)JObject.Parse(File.ReadAllText(Path.Combine(root, SettingFile)))["HttpPath"];
            Uri uri;
            if (!Uri.TryCreate(value, UriKind.Absolute, out uri))
            {
                uri = new Uri(Path.GetFullPath(Path.Combine(root, value)));
            }
            string url = uri.AbsoluteUri;
            return url.EndsWith("/") ? url : url + "/";
        }
        catch (Exception ex)
        {
            LogManager.Log("BundleManager: cannot read HttpPath from " + SettingFile + ": " + ex.Message, LogType.Error);
            return string.Empty;
        }
    }
}
