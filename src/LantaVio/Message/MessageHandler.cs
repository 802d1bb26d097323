/*
 * Routes JSON messages from the host client to game scenes and role data. RegisterHandler binds
 * each message name to a static handler through MessageMng, so it has to run before those messages
 * can be handled. Each handler casts the incoming token to a JObject, reads its fields and calls
 * whichever scene singleton SceneBase.Instance holds. Several handlers build a list of positive
 * part ids from a comma-separated string plus an ornament array keyed 201 to 211. Role creation
 * stores its object in RoleDataMng.Firstlist and asks for pack data, and the later pack reply
 * merges that stored object into gRolePacksDic, so the two messages are expected in that order.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using cn.sharesdk.unity3d;
using LantaVio.Core;

namespace LantaVio.Message
{
	public static class MessageHandler
    {
        #region 游戏消息处理
        /// <summary>
        /// Binds the game message names to their handlers through the shared MessageMng instance;
        /// RegisterHandler calls this after the role and scene groups.
        /// </summary>
        private static void RegisterGameMsgHandler()
        {
            MessageMng.Instance.RegisterHandler("ReqScreenShot", OnRecvScreenShotMsg);
            MessageMng.Instance.RegisterHandler("ReqScreenShotUnload", OnRecvScreenShotUnloadMsg);
            MessageMng.Instance.RegisterHandler("ReqPlayAnim", OnRecvPlayAnim);
            MessageMng.Instance.RegisterHandler("RepDialogAct", OnRecvDialogChange);                    //请求对话框换角色
            MessageMng.Instance.RegisterHandler("RepDialogRoleInfo", OnRecvDialogRoleInfo);             //初始化对话框
            MessageMng.Instance.RegisterHandler("RepFriendInfo", OnRecvFriendInfo);
            MessageMng.Instance.RegisterHandler("RepUserInput", OnUserInput);                           //对话框语音输入
            MessageMng.Instance.RegisterHandler("ReqManmachinerotation", RotaInteractive);
            MessageMng.Instance.RegisterHandler("ReqFriendtalkmsg", FriendBubble);
            MessageMng.Instance.RegisterHandler("ReqManmachinetalkaction", OnRecvRobotAction);
            MessageMng.Instance.RegisterHandler("RepMusicPlay", OnRecvSoundControl);
            MessageMng.Instance.RegisterHandler("RepShareMessage", OnRecvShareMessage);                 //分享
            MessageMng.Instance.RegisterHandler("RepARPageScreenShot", OnRecvARPageScreenShot);         //AR界面截屏
            MessageMng.Instance.RegisterHandler("RepARPagePose", OnRecvARPagePose);                     //AR界面选择动作
            MessageMng.Instance.RegisterHandler("RepGetPoseNum", OnRecvARGetPoseNum);                   //AR界面获取动作个数
            MessageMng.Instance.RegisterHandler("RepRoomRoleInfo", OnRecvRoomRoleInfo);                 //初始化小屋角色
        }

        /// <summary>
        /// Captures the screen to a fixed file and reports its relative path back to the client
        /// after a delay. The directory is created under BundleManager.DataPath, but the capture
        /// call gets only the relative path, and that same relative path is what the client
        /// receives.
        /// </summary>
        private static void OnRecvScreenShotMsg(JToken token)
        {
            string savePath = BundleManager.DataPath + "CaptureScreenshot/";
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            string path = "CaptureScreenshot/" + "_image_.png";
            // The path is relative and the name is fixed, so each capture overwrites the last one.
            // Unity writes the file at the end of the frame, so the reply waits until it is there.
            Application.CaptureScreenshot(path);
            LogManager.Log("CaptureScreenshot: " + path, LogType.Normal);
            // The coroutine runs on MessageMng because this static class has no MonoBehaviour of
            // its own to host one.
            MessageMng.Instance.StartCoroutine(SendScreenShotPath(path));
        }

        private static IEnumerator SendScreenShotPath(string path)
        {
            // Screen capture is written at the end of a frame, so the path is reported only after a
            // short wait, as ARScene.Prin does.
            yield return new WaitForSeconds(0.5f);
            // The reply body is {"path": "CaptureScreenshot/_image_.png"}, which is the same
            // relative string passed to the capture call.
            MessageMng.Instance.SendMessage("RepScreenShot", "{\"path\": \"" + path + "\"}");
            LogManager.Log("SendMessage: " + path, LogType.Normal);                                     //截屏转图片返回之后，将路径传给客户端
        }

        /// <summary>
        /// Makes the same capture as OnRecvScreenShotMsg but to its own fixed file,
        /// _image_unload_.png, and sends no reply to the client.
        /// </summary>
        private static void OnRecvScreenShotUnloadMsg(JToken token)
        {
            string savePath = BundleManager.DataPath + "CaptureScreenshot/";
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            string path = "CaptureScreenshot/" + "_image_unload_.png";
            Application.CaptureScreenshot(path);
            LogManager.Log("CaptureScreenshot: " + path, LogType.Normal);
            LogManager.Log("SendMessage: " + path, LogType.Normal);
        }

        /// <summary>
        /// Plays the role animation chosen by the integer in show, which defaults to 0 when absent.
        /// Nothing happens if no RoleController instance exists. A non-integer show makes int.Parse
        /// throw, and with no try block here the exception leaves the handler.
        /// </summary>
        private static void OnRecvPlayAnim(JToken token)
        {
            if (null != RoleController.Instance)
            {
                JObject obj = (JObject)token;
                int state = 0;
                if (obj.Property("show") != null)
                {
                    // ToString gives the token's text, so both 5 and "5" parse to 5.
                    state = int.Parse(obj["show"].ToString());
                }
                LogManager.Log(string.Format("show: {0}", state), LogType.Normal);
                RoleController.Instance.PlayAnim(state);
                LogManager.Log("PlayAnim: " + state, LogType.Normal);
            }
        }

        /// <summary>
        /// Builds the left and right role descriptions for the dialog scene and creates both
        /// players in a single call. For each side the id defaults to 0, and the parts list takes
        /// every positive id from the comma-separated parts string and then appends ornament ids.
        /// Any parse or cast failure is caught and logged as Fatal, and then no players are
        /// created.
        /// </summary>
        private static void OnRecvDialogRoleInfo(JToken token)                      //接受初始化对话框人物的id
        {
            try
            {
                LogManager.Log("OnRecvDialogRoleInfo: " + token.ToString(), LogType.Normal);
                JObject obj = (JObject)token;
                int resIdLeft = 0;
                int resIdRight = 0;
                string leftParts = string.Empty;
                string rightParts = string.Empty;
                if (obj.Property("leftId") != null)
                {
                    resIdLeft = int.Parse(obj["leftId"].ToString());
                }
                if (obj.Property("leftParts") != null)
                {
                    leftParts = obj["leftParts"].ToString();
                }
                // A missing or empty leftParts gives no parts.
                string[] partsStr = leftParts.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                List<int> listPartsLeft = new List<int>();
                for (int i = 0; i < partsStr.Length; i++)
                {
                    // Zero and negative ids are dropped, so "12,0,-1,34" yields [12, 34]; a
                    // non-numeric entry throws and ends the whole handler.
                    if (int.Parse(partsStr[i]) > 0)
                    {
                        listPartsLeft.Add(int.Parse(partsStr[i]));
                    }
                }
                // The ornament field holds a JSON array as text; an empty value skips the parse.
                if (obj.Property("leftornament") != null && obj["leftornament"].ToString() != string.Empty)                //自定义饰品
                {
                    string leftpackItemsStr = obj["leftornament"].ToString();
                    // DeserializeObject returns a JToken, and the cast needs the top level to be
                    // an array.
                    JArray jsonListPackItems = (JArray)JsonConvert.DeserializeObject(leftpackItemsStr);
                    for (int i = 0; i < jsonListPackItems.Count; i++)
                    {
                        JObject jsob = (JObject)jsonListPackItems[i];
                        // Each array element is probed for keys 201 through 211 in order, and only
                        // the first key found is used; the break also ends the search when that id
                        // is 0 or less. Example: [{"203":"57"},{"205":"0"}] adds 57 and nothing
                        // for the second element.
                        for (int j = 201; j < 212; j++)
                        {
                            if (jsob.Property(j.ToString()) != null)
                            {
                                string itemId = jsob[j.ToString()].ToString();
                                int id = int.Parse(itemId);
                                if (id > 0)
                                {
                                    listPartsLeft.Add(id);
                                }
                                break;
                            }
                        }

                    }
                }

                // The right side repeats the left side's parsing with the right-prefixed fields.
                if (obj.Property("rightId") != null)
                {
                    resIdRight = int.Parse(obj["rightId"].ToString());
                }
                if (obj.Property("rightParts") != null)
                {
                    rightParts = obj["rightParts"].ToString();
                }
                string[] partsStrRight = rightParts.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                List<int> listPartsRight = new List<int>();
                for (int i = 0; i < partsStrRight.Length; i++)
                {
                    if (int.Parse(partsStrRight[i]) > 0)
                    {
                        listPartsRight.Add(int.Parse(partsStrRight[i]));
                    }
                }
                if (obj.Property("rightornament") != null && obj["rightornament"].ToString() != string.Empty)                //自定义饰品
                {
                    string rightpackItemsStr = obj["rightornament"].ToString();
                    JArray jsonListPackItems = (JArray)JsonConvert.DeserializeObject(rightpackItemsStr);
                    for (int i = 0; i < jsonListPackItems.Count; i++)
                    {
                        JObject jsob = (JObject)jsonListPackItems[i];
                        for (int j = 201; j < 212; j++)
                        {
                            if (jsob.Property(j.ToString()) != null)
                            {
                                string itemId = jsob[j.ToString()].ToString();
                                int id = int.Parse(itemId);
                                if (id > 0)
                                {
                                    listPartsRight.Add(id);
                                }
                                break;
                            }
                        }

                    }
                }
                (SceneBase.Instance as DialogScene).CreatePlayers(resIdLeft, listPartsLeft.ToArray(), resIdRight, listPartsRight.ToArray());
            }
            catch (Exception ex)
            {
                LogManager.Log(ex.ToString(), LogType.Fatal);
            }
        }

        /// <summary>
        /// Switches the active speaker: a side of exactly "left" selects the left player, and any
        /// other value, including a missing side, selects the right. action defaults to 0 when
        /// absent.
        /// </summary>
        private static void OnRecvDialogChange(JToken token)
        {
            try
            {
                LogManager.Log("OnRecvDialogChange: " + token.ToString(), LogType.Normal);
                JObject obj = (JObject)token;
                string sideStr = string.Empty;
                if (obj.Property("side") != null)
                {
                    sideStr = obj["side"].ToString();
                }
                int action = 0;
                if (obj.Property("action") != null)
                {
                    action = int.Parse(obj["action"].ToString());
                }
                else
                {
                    Debug.Log("NO");
                }

                if (sideStr == "left")
                {
                    (SceneBase.Instance as DialogScene).SetActivePlayer(true, action);
                }
                else
                {
                    (SceneBase.Instance as DialogScene).SetActivePlayer(false, action);
                }
            }
            catch (Exception ex)
            {
                LogManager.Log(ex.ToString(), LogType.Fatal);
            }
        }


        /// <summary>
        /// Passes true to the dialog scene only when keyboard is exactly "up". A missing keyboard
        /// field makes the indexer return null, the ToString call throws, and the exception is
        /// logged as Fatal.
        /// </summary>
        private static void OnUserInput(JToken token)
        {
            try
            {
                JObject obj = (JObject)token;
                if ("up" == obj["keyboard"].ToString())
                {
                    (SceneBase.Instance as DialogScene).OnUserInput(true);
                }
                else
                {
                    (SceneBase.Instance as DialogScene).OnUserInput(false);
                }
            }
            catch (Exception ex)
            {
                LogManager.Log(ex.ToString(), LogType.Fatal);
            }
        }

        /// <summary>
        /// Shows a friend's chat bubble on the main scene. All four fields are required; a missing
        /// one makes the indexer return null, ToString throws, and with no try block the exception
        /// leaves this handler.
        /// </summary>
        private static void FriendBubble(JToken token)
        {
            JObject obj = (JObject)token;
            string username = obj["easemobUsername"].ToString();
            string iconpath = obj["Iconpath"].ToString();
            string message = obj["Message"].ToString();
            string sex = obj["sex"].ToString();
            (SceneBase.Instance as MainScene).FriendBubble(message, iconpath, username, sex);
            LogManager.Log("BUBBLE", LogType.Normal);
            LogManager.Log(username + iconpath + message, LogType.Normal);

        }

        /// <summary>
        /// Creates a friend role in the friend scene from resId, parts, the friendornament array,
        /// iconPath, sex and is3D. Unlike the dialog handler, parts is split without dropping empty
        /// entries, so an empty string or a trailing comma yields an entry that int.Parse rejects,
        /// and the message is then only logged.
        /// </summary>
        private static void OnRecvFriendInfo(JToken token)                   //接受初始化好友信息
        {
            try
            {
                LogManager.Log("OnRecvFriendInfo: " + token.ToString(), LogType.Normal);
                JObject obj = (JObject)token;
                int resid = int.Parse(obj["resId"].ToString());
                string parts = obj["parts"].ToString();
                string[] partsStr = parts.Split(',');
                List<int> listParts = new List<int>();
                for (int i = 0; i < partsStr.Length; i++)
                {
                    Debug.Log("partsStr[i]:" + partsStr[i]);
                    if (int.Parse(partsStr[i]) > 0)
                    {
                        listParts.Add(int.Parse(partsStr[i]));
                    }
                }

                if (obj.Property("friendornament") != null && obj["friendornament"].ToString() != string.Empty)                    //自定义饰品
                {
                    string packItemsStr = obj["friendornament"].ToString();
                    JArray jsonListPackItems = (JArray)JsonConvert.DeserializeObject(packItemsStr);
                    for (int i = 0; i < jsonListPackItems.Count; i++)
                    {
                        JObject jsob = (JObject)jsonListPackItems[i];
                        for (int j = 201; j < 212; j++)
                        {
                            if (jsob.Property(j.ToString()) != null)
                            {
                                string itemId = jsob[j.ToString()].ToString();
                                int id = int.Parse(itemId);
                                if (id > 0)
                                {
                                    listParts.Add(id);
                                }
                                break;
                            }
                        }

                    }
                }

                // The icon key here is lower-case iconPath, unlike Iconpath in FriendBubble.
                string iconUrl = obj["iconPath"].ToString();
                string sex = obj["sex"].ToString();
                string is3d = obj["is3D"].ToString();
                int state = StrParser.ParseDecInt(is3d, 0);
                // Only state 1 sets isRealModel to true; every other value leaves it false.
                bool isRealModel = false;
                if (state == 1)                                                //1为3D的人物
                {
                    isRealModel = true;
                }
                else if (state == 0)
                {
                    isRealModel = false;
                }
                (SceneBase.Instance as FriendScene).CreateFriendRole(resid, listParts.ToArray(), iconUrl, isRealModel, sex);
            }
            catch (Exception ex)
            {
                LogManager.Log(ex.ToString(), LogType.Fatal);
            }

        }

        /// <summary>
        /// Plays the role's dialog animation whenever a role controller with a GameObject exists.
        /// </summary>
        private static void OnRecvRobotAction(JToken token)
        {
            if (null != RoleController.Instance && null != RoleController.Instance.gameObject)                      //判断对象是否存在
            {
                JObject obj = (JObject)token;
                if (obj["action"] != null)
                {
                    int aciton = int.Parse(obj["action"].ToString());
                }
                RoleController.Instance.PlayDialogAnim();
                LogManager.Log("ACTION", LogType.Normal);
            }
        }

        private static void RotaInteractive(JToken token)                                                           //动捕旋转界面
        {
            JObject obj = (JObject)token;
            // rotate arrives in radians and is multiplied by 57.29578 (180 divided by pi) to get
            // degrees; for example 1.5708 gives about 90.
            float rotation = float.Parse(obj["rotate"].ToString()) * 57.29578f;
            Debug.Log("ROTATE:" + rotation);
            if (null != RoleController.Instance)
            {
                // The local rotation is replaced with a pure turn about the Y axis, so any X or Z
                // rotation is set to 0.
                RoleController.Instance.gameObject.transform.localEulerAngles = Vector3.up * rotation;
            }

        }

        /// <summary>
        /// Stores musicon in the shared GlobalDefine.mAudioPower and passes it to
        /// SetGraphicsEnabled only while the main scene is active; other scenes just get the stored
        /// value. A missing musicon changes nothing.
        /// </summary>
        private static void OnRecvSoundControl(JToken token)
        {
            JObject obj = (JObject)token;
            if (obj["musicon"] != null)
            {
                GlobalDefine.mAudioPower = int.Parse(obj["musicon"].ToString());
                if (SceneBase.Instance is MainScene)
                {
                    (SceneBase.Instance as MainScene).SetGraphicsEnabled(GlobalDefine.mAudioPower);
                }
                Debug.Log("GlobalDefine.mAudioPower is :" + GlobalDefine.mAudioPower);
            }
        }

        /// <summary>
        /// Collects the share fields, each defaulting to empty or 0 when absent, and hands them to
        /// ShareSDKMng.
        /// </summary>
        private static void OnRecvShareMessage(JToken token)
        {
            JObject obj = (JObject)token;
            PlatformType platform = 0;
            int shareType = 0;
            string title = string.Empty;
            string text = string.Empty;
            string imageUrl = string.Empty;
            string url = string.Empty;
            if (obj["platform"] != null)
            {
                // The integer is cast straight to PlatformType, with no check against the enum's
                // defined values.
                platform = (PlatformType)(int.Parse(obj["platform"].ToString()));
                Debug.Log("PlatformType is :" + platform);
            }
            if (obj["sharetype"] != null)
            {
                shareType = int.Parse(obj["sharetype"].ToString());
                Debug.Log("shareType is :" + shareType);
            }
            if (obj["title"] != null)
            {
                title = obj["title"].ToString();
                Debug.Log("title is :" + title);
            }
            if (obj["text"] != null)
            {
                text = obj["text"].ToString();
                Debug.Log("text is :" + text);
            }
            if (obj["image"] != null)
            {
                imageUrl = obj["image"].ToString();
                Debug.Log("imageUrl is :" + imageUrl);
            }
            if (obj["url"] != null)
            {
                url = obj["url"].ToString();
                Debug.Log("url is :" + url);
            }

            // A missing platform, or one sent as 0, leaves platform at 0 and nothing is shared.
            if (platform != 0)
            {
                ShareSDKMng.Instance.shareContent(platform, shareType, imageUrl, url, title, text);

            }

        }

        /// <summary>
        /// Asks the AR scene to take its picture; this handler sends no reply itself.
        /// </summary>
        private static void OnRecvARPageScreenShot(JToken token)
        {
            (SceneBase.Instance as ARScene).Printpicture();
        }

        /// <summary>
        /// pose is required and is passed to SetPose with no range check here.
        /// </summary>
        private static void OnRecvARPagePose(JToken token)
        {
            JObject obj = (JObject)token;
            int index = int.Parse(obj["pose"].ToString());
            (SceneBase.Instance as ARScene).SetPose(index);
        }

        /// <summary>
        /// Replies with a fixed pose count of 5; the token is not read.
        /// </summary>
        private static void OnRecvARGetPoseNum(JToken token)
        {
            MessageMng.Instance.SendMessage("ReqGetPoseNum", 5);
        }

        /// <summary>
        /// Creates the owner role in the room scene with the same parts and ornament parsing as
        /// OnRecvFriendInfo, using the roomroleornament field; any failure is logged as Fatal and
        /// no role is created.
        /// </summary>
        private static void OnRecvRoomRoleInfo(JToken token)                 //初始化小屋人物信息
        {
            try
            {
                LogManager.Log("OnRecvRoomRoleInfo: " + token.ToString(), LogType.Normal);
                JObject obj = (JObject)token;
                int resid = int.Parse(obj["resId"].ToString());
                string parts = obj["parts"].ToString();
                string[] partsStr = parts.Split(',');
                List<int> listParts = new List<int>();
                for (int i = 0; i < partsStr.Length; i++)
                {
                    Debug.Log("partsStr[i]:" + partsStr[i]);
                    if (int.Parse(partsStr[i]) > 0)
                    {
                        listParts.Add(int.Parse(partsStr[i]));
                    }
                }

                if (obj.Property("roomroleornament") != null && obj["roomroleornament"].ToString() != string.Empty)                    //自定义饰品
                {
                    string packItemsStr = obj["roomroleornament"].ToString();
                    JArray jsonListPackItems = (JArray)JsonConvert.DeserializeObject(packItemsStr);
                    for (int i = 0; i < jsonListPackItems.Count; i++)
                    {
                        JObject jsob = (JObject)jsonListPackItems[i];
                        for (int j = 201; j < 212; j++)
                        {
                            if (jsob.Property(j.ToString()) != null)
                            {
                                string itemId = jsob[j.ToString()].ToString();
                                int id = int.Parse(itemId);
                                if (id > 0)
                                {
                                    listParts.Add(id);
                                }
                                break;
                            }
                        }

                    }
                }

                (SceneBase.Instance as RoomScene).CreateOwnerRole(resid, listParts.ToArray());
            }
            catch (Exception ex)
            {
                LogManager.Log(ex.ToString(), LogType.Fatal);
            }
        }
        #endregion

        /// <summary>
        /// Public entry point that registers the role, scene and game handler groups in that order;
        /// it must run before the messages it covers can be handled.
        /// </summary>
        public static void RegisterHandler()
        {
            RegisterRoleMsgHandler();
            RegisterSceneMsgHandler();
            RegisterGameMsgHandler();
        }


        #region 角色消息处理
        /// <summary>
        /// Registers the handlers for role creation, robot speech and pack data.
        /// </summary>
        private static void RegisterRoleMsgHandler()
        {
            MessageMng.Instance.RegisterHandler("RepSavePlayerModel", OnRecvCreateRoleMsg);
            MessageMng.Instance.RegisterHandler("RepRobotSpeak", OnRecvRobotSpeakMsg);
            MessageMng.Instance.RegisterHandler("RepPacksInfo", OnRecvPacksInfoMsg);
        }

        /// <summary>
        /// Stores the role object in RoleDataMng.Firstlist first, because OnRecvPacksInfoMsg reads
        /// it when the pack reply arrives. The player is built in the main or interactive scene if
        /// either is active, and then ReqCheakPacks is sent with an empty body to ask for that
        /// reply.
        /// </summary>
        private static void OnRecvCreateRoleMsg(JToken token)
        {
            JObject obj = (JObject)token;
            RoleDataMng.Instance.Firstlist = obj;
            if (SceneBase.Instance is MainScene)
            {
                (SceneBase.Instance as MainScene).CreatePlayer(obj);
            }
            else if (SceneBase.Instance is InteractiveScene)
            {
                (SceneBase.Instance as InteractiveScene).CreatePlayer(obj);
            }
            Debug.Log("ReqCheakPacks!!!!");
            MessageMng.Instance.SendMessage("ReqCheakPacks", string.Empty);
        }

        /// <summary>
        /// Shows the content text on the main panel only while both the main tutorial and its first
        /// bubble are active; otherwise the message is dropped.
        /// </summary>
        private static void OnRecvRobotSpeakMsg(JToken token)
        {
            JObject obj = (JObject)token;
            string res = obj["content"].ToString();
            MainPanel panel = UIControl.Instance.GetPanel<MainPanel>("MainPanel");
            if (null != panel && TeachManager.mMainTeach && TeachManager.mFirstBubble)
            {
                panel.SetTeachLabel(res);
            }
        }

        /// <summary>
        /// Rebuilds gRolePacksDic from scratch: the dictionary is cleared, each element's
        /// elementType and elementId become a type key and an id, and then the items equipped in
        /// Firstlist are appended under their types. Example: elements with types 1 and 1 and ids
        /// 10 and 11 give type 1 the list [10, 11]. Ids are not checked for duplicates, so an item
        /// that is both owned and equipped appears twice.
        /// </summary>
        private static void OnRecvPacksInfoMsg(JToken token)
        {
            Debug.Log("OnRecvPacksInfoMsg!!!!");
            RoleDataMng.Instance.gRolePacksDic.Clear();
            string value = token.ToString();
            // The token is turned into text and parsed back, and the cast needs an array at the
            // top level.
            JArray jArray = (JArray)JsonConvert.DeserializeObject(value);
            for (int i = 0; i < jArray.Count; i++)
            {
                JObject jObject = (JObject)jArray[i];
                string elementType = jObject["elementType"].ToString();
                string elementId = jObject["elementId"].ToString();
                int ptype = StrParser.ParseDecInt(elementType, 0);
                int pvalue = StrParser.ParseDecInt(elementId, 0);
                // A list is created the first time a type appears, and later ids of that type are
                // appended to it.
                if (!RoleDataMng.Instance.gRolePacksDic.ContainsKey((RoleDataMng.PacksType)ptype))           //还未创建
                {
                    List<int> list = new List<int>();
                    RoleDataMng.Instance.gRolePacksDic.Add((RoleDataMng.PacksType)ptype, list);
                }
                RoleDataMng.Instance.gRolePacksDic[(RoleDataMng.PacksType)ptype].Add(pvalue);
            }

            // Firstlist is set in OnRecvCreateRoleMsg, so this merge expects that message to have
            // been handled first.
            JObject obj = RoleDataMng.Instance.Firstlist;                                                   //事先的一个信息列表
            Debug.Log("RoleMsgHandler::OnRecvPacksInfoMsg:: obj is :" + obj.ToString());
            // A slot counts as equipped only when it is present and is neither "-1" nor "0"; its
            // id is then added under the slot's type.
            if (obj.Property("hair") != null && obj["hair"] != null && obj["hair"].ToString() != "-1" && obj["hair"].ToString() != "0")
            {
                RoleDataMng.PacksType type = RoleDataMng.PacksType.Hair;
                int id = int.Parse(obj["hair"].ToString());
                if (!RoleDataMng.Instance.gRolePacksDic.ContainsKey(type))
                {
                    List<int> list = new List<int>();
                    RoleDataMng.Instance.gRolePacksDic.Add(type, list);
                }
                RoleDataMng.Instance.gRolePacksDic[type].Add(id);
            }
            // glove is filed under PacksType.Glass_Ornament.
            if (obj.Property("glove") != null && obj["glove"].ToString() != "-1" && obj["glove"] != null && obj["glove"].ToString() != "0")
            {
                RoleDataMng.PacksType type = RoleDataMng.PacksType.Glass_Ornament;
                int id = int.Parse(obj["glove"].ToString());
                if (!RoleDataMng.Instance.gRolePacksDic.ContainsKey(type))
                {
                    List<int> list = new List<int>();
                    RoleDataMng.Instance.gRolePacksDic.Add(type, list);
                }
                RoleDataMng.Instance.gRolePacksDic[type].Add(id);
            }
            if (obj.Property("shoe") != null && obj["shoe"].ToString() != "-1" && obj["shoe"] != null && obj["shoe"].ToString() != "0")
            {
                RoleDataMng.PacksType type = RoleDataMng.PacksType.Shoe;
                int id = int.Parse(obj["shoe"].ToString());
                if (!RoleDataMng.Instance.gRolePacksDic.ContainsKey(type))
                {
                    List<int> list = new List<int>();
                    RoleDataMng.Instance.gRolePacksDic.Add(type, list);
                }
                RoleDataMng.Instance.gRolePacksDic[type].Add(id);
            }
            // clothes is filed under UpBody, and trousers below under DownBody.
            if (obj.Property("clothes") != null && obj["clothes"].ToString() != "-1" && obj["clothes"] != null && obj["clothes"].ToString() != "0")
            {
                RoleDataMng.PacksType type = RoleDataMng.PacksType.UpBody;
                int id = int.Parse(obj["clothes"].ToString());
                if (!RoleDataMng.Instance.gRolePacksDic.ContainsKey(type))
                {
                    List<int> list = new List<int>();
                    RoleDataMng.Instance.gRolePacksDic.Add(type, list);
                }
                RoleDataMng.Instance.gRolePacksDic[type].Add(id);
            }
            if (obj.Property("trousers") != null && obj["trousers"].ToString() != "-1" && obj["trousers"] != null && obj["trousers"].ToString() != "0")
            {
                RoleDataMng.PacksType type = RoleDataMng.PacksType.DownBody;
                int id = int.Parse(obj["trousers"].ToString());
                if (!RoleDataMng.Instance.gRolePacksDic.ContainsKey(type))
                {
                    List<int> list = new List<int>();
                    RoleDataMng.Instance.gRolePacksDic.Add(type, list);
                }
                RoleDataMng.Instance.gRolePacksDic[type].Add(id);
            }

            // ornament holds a JSON array as text. Each element adds at most one id from keys 201
            // through 211, and the key number itself is cast to PacksType, so key 205 files its id
            // under type 205.
            if (obj.Property("ornament") != null && obj["ornament"].ToString() != "-1" && obj["ornament"] != null && obj["ornament"].ToString() != "0" && obj["ornament"].ToString() != string.Empty)
            {
                JObject jobj = new JObject();
                JArray jArr = new JArray();
                // If this parse throws, the dictionary keeps the owned items and the slots already
                // added, since the clear happened earlier.
                jArr = JArray.Parse(obj["ornament"].ToString());

                for (int j = 0; j < jArr.Count; j++)
                {
                    jobj = jArr[j] as JObject;
                    for (int i = 201; i < 212; i++)
                    {
                        // Unlike the ornament loops in the other handlers, a value of "-1", "0" or
                        // empty does not end the search; the loop moves on to the next key.
                        if (jobj.Property(i.ToString()) != null && jobj[i.ToString()].ToString() != "-1" && jobj[i.ToString()].ToString() != "0" && jobj[i.ToString()].ToString() != string.Empty)
                        {
                            RoleDataMng.PacksType type = (RoleDataMng.PacksType)i;
                            int id = int.Parse(jobj[i.ToString()].ToString());
                            if (!RoleDataMng.Instance.gRolePacksDic.ContainsKey(type))
                            {
                                List<int> list = new List<int>();
                                RoleDataMng.Instance.gRolePacksDic.Add(type, list);
                            }
                            RoleDataMng.Instance.gRolePacksDic[type].Add(id);
                            break;
                        }
                    }
                }
            }

        }

        #endregion

        #region 场景消息处理
        /// <summary>
        /// The scene group has a single message, RepEnterScene.
        /// </summary>
        private static void RegisterSceneMsgHandler()
        {
            MessageMng.Instance.RegisterHandler("RepEnterScene", OnRecvEnterSceneMsg);
        }

        /// <summary>
        /// Enters the scene given by the required integer sceneId; failures are logged at Error
        /// level rather than Fatal as in the game handlers.
        /// </summary>
        private static void OnRecvEnterSceneMsg(JToken token)
        {
            try
            {
                JObject obj = (JObject)token;
                int sceneId = int.Parse(obj["sceneId"].ToString());
                LogManager.Log(string.Format("\tSceneId: {0}", sceneId), LogType.Normal);
                SceneMng.Instance.EnterScene(sceneId);
            }
            catch (Exception ex)
            {
                LogManager.Log(ex.ToString(), LogType.Error);
            }
        }
        #endregion
    }
}
