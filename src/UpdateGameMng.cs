using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Newtonsoft.Json.Linq;
using LantaVio.Core;
using LantaVio.Table;

namespace Wing
{
    /// <summary>
    /// The launch's update step: brings the persistent data folder up to the server's resource
    /// list (PersistentRes.xml), then moves the launch on.
    /// </summary>
    public class UpdateGameMng : SingletonObject<UpdateGameMng>
    {
        /// <summary>
        /// The server list and the local record of what is on this machine, both
        /// &lt;PersistentRes&gt;&lt;Res id="1" Name="..." Version="1" FileSize="123" CRC32="0" /&gt;...
        /// </summary>
        private const string ResListName = "PersistentRes.xml";

        /// <summary>
        /// Set by LaunchScene once the fetch has started, so it starts only once.
        /// </summary>
        public bool HasCheckPersistentRes = false;

        /// <summary>
        /// Downloads every listed file whose Version is newer than the local record (or that has
        /// no record) from HttpPath into DataPath, showing it on UpdateGamePanel, then writes the
        /// new record and calls LaunchScene.NextSection. When the list cannot be fetched the game
        /// goes on with what it has.
        /// </summary>
        public IEnumerator FetchNetPersistentXML()
        {
            WWW listWWW = new WWW(BundleManager.HttpPath + ResListName);
            yield return listWWW;

            List<XElement> serverRes;
            List<PersistentRes> serverRows;
            try
            {
                if (!string.IsNullOrEmpty(listWWW.error))
                {
                    throw new IOException(listWWW.error);
                }
                serverRes = XDocument.Load(new MemoryStream(listWWW.bytes)).Root.Elements("Res")
                    .Where(e => !string.IsNullOrEmpty((string)e.Attribute("Name"))).ToList();
                serverRows = serverRes.Select(ToPersistentRes).ToList();
            }
            catch (Exception ex)
            {
                LogManager.Log("UpdateGameMng: cannot fetch " + ResListName + ": " + ex.Message, LogType.Error);
                LaunchScene.NextSection();
                yield break;
            }

            // name -> version of what this machine has
            Dictionary<string, int> localVersions = new Dictionary<string, int>();
            string recordPath = BundleManager.DataPath + ResListName;
            if (File.Exists(recordPath))
            {
                try
                {
                    foreach (XElement e in XDocument.Load(recordPath).Root.Elements("Res"))
                    {
                        PersistentRes res = ToPersistentRes(e);
                        localVersions[res.name] = res.version;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.Log("UpdateGameMng: local " + ResListName + " unreadable, fetching all: " + ex.Message, LogType.Error);
                    localVersions.Clear();
                }
            }

            List<string> toUpdate = new List<string>();
            foreach (PersistentRes res in serverRows)
            {
                int localVersion;
                if (!localVersions.TryGetValue(res.name, out localVersion) || res.version > localVersion)
                {
                    toUpdate.Add(res.name);
                }
            }

            UpdateGamePanel panel = UIControl.Instance.GetPanel<UpdateGamePanel>("UpdateGamePanel");
            if (null != panel)
            {
                panel.setDowingRes(toUpdate);
            }

            List<string> failed = new List<string>();
            foreach (string name in toUpdate)
            {
                WWW www = new WWW(BundleManager.HttpPath + name);
                if (null != panel)
                {
                    panel.setCurrentDownRes(www, name);
                }
                yield return www;
                try
                {
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        throw new IOException(www.error);
                    }
                    string path = BundleManager.DataPath + name;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, www.bytes);
                }
                catch (Exception ex)
                {
                    // Left out of the new record, so the next launch tries it again.
                    failed.Add(name);
                    LogManager.Log("UpdateGameMng: " + name + ": " + ex.Message, LogType.Error);
                }
                if (null != panel)
                {
                    panel.removeResourceFinished(name);
                }
            }

            try
            {
                new XDocument(new XElement("PersistentRes",
                    serverRes.Where((e, i) => !failed.Contains(serverRows[i].name)))).Save(recordPath);
            }
            catch (Exception ex)
            {
                LogManager.Log("UpdateGameMng: cannot write " + ResListName + ": " + ex.Message, LogType.Error);
            }

            LaunchScene.NextSection();
        }

        /// <summary>
        /// A &lt;Res&gt; element's attributes as a PersistentRes row.
        /// </summary>
        private static PersistentRes ToPersistentRes(XElement e)
        {
            JObject json = new JObject();
            foreach (XAttribute attribute in e.Attributes())
            {
                json[attribute.Name.LocalName] = attribute.Value;
            }
            PersistentRes res = new PersistentRes();
            res.init(json);
            return res;
        }
    }
}
