using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using LantaVio.Core;

namespace LantaVio.Message
{
    /// <summary>
    /// The link with the native app. Messages come in through OnMessageRecieved (the app's
    /// UnitySendMessage to this object) as one JSON object whose property names are message
    /// names; messages go out through SendMessage to the app's current activity.
    /// </summary>
    public class MessageMng : SingletonObject<MessageMng>
    {
        #region FiledMember
        private bool _bInited = false;
        private Dictionary<string, Action<JToken>> handlerDic = new Dictionary<string, Action<JToken>>();
        #endregion

        #region Method
        /// <summary>
        /// Registers the message handlers; later calls do nothing.
        /// </summary>
        public void Init()
        {
            if (!_bInited)
            {
                _bInited = true;
                MessageHandler.RegisterHandler();
            }
        }

        /// <summary>
        /// Binds a message name to its handler; registering a name again replaces its handler.
        /// </summary>
        public void RegisterHandler(string msgName, Action<JToken> handler)
        {
            handlerDic[msgName] = handler;
        }

        /// <summary>
        /// Dispatches each property of the JSON object to the handler registered under its name,
        /// with the property's value. For example {"RepEnterScene": {"sceneId": 4}} calls the
        /// RepEnterScene handler with {"sceneId": 4}. Unknown names, text that is not a JSON
        /// object and handler exceptions are logged.
        /// </summary>
        public void OnMessageRecieved(string json)
        {
            JObject msg;
            try
            {
                msg = JObject.Parse(json);
            }
            catch (Exception ex)
            {
                LogManager.Log("OnMessageRecieved: not a JSON object: " + json + "\n" + ex.Message, LogType.Error);
                return;
            }

            foreach (JProperty property in msg.Properties())
            {
                Action<JToken> handler;
                if (!handlerDic.TryGetValue(property.Name, out handler))
                {
                    LogManager.Log("OnMessageRecieved: no handler for " + property.Name, LogType.Error);
                    continue;
                }
                try
                {
                    handler(property.Value);
                }
                catch (Exception ex)
                {
                    LogManager.Log(property.Name + ": " + ex, LogType.Error);
                }
            }
        }

        /// <summary>
        /// Hands a message to the native app: currentActivity.onMessageRecieved(name, payload).
        /// The payload goes as given (a string, or an int such as the pose count). This hides
        /// Component.SendMessage on purpose, so an int payload cannot bind to it.
        /// </summary>
        public new void SendMessage(string name, object payload)
        {
            LogManager.Log("SendMessage: " + name + " " + payload, LogType.Normal);
            try
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("onMessageRecieved", name, payload);
                }
            }
            catch (Exception ex)
            {
                LogManager.Log("SendMessage " + name + ": " + ex.Message, LogType.Error);
            }
        }
        #endregion
    }
}
