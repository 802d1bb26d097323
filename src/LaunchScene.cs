/*
 * Drives startup as a per-frame state machine on a static section value that changes only through
 * NextSection. Sections run in enum order, not switch-case order. Start initializes messaging and
 * UI. UpdateScene opens the update panel and starts the persistent-resource fetch once, then
 * waits. LoadTable adds TableInit and moves on to LoadingTable, which also waits. Both waits end
 * only when other code calls NextSection. LoadScene sends the loaded-end message and moves to End,
 * where Update does nothing.
 */
using UnityEngine;
using System.Collections;
using LantaVio;
using LantaVio.Table;
using LantaVio.Core;
using Wing;

/// <summary>
/// 启动场景
/// </summary>
public class LaunchScene : MonoBehaviour
{
	private static LaunchSection curSection = LaunchSection.Start;
	
	void Awake()
	{
        Application.targetFrameRate = 30;
        // Keeps this object, and with it the launch sequence, alive across scene loads.
        DontDestroyOnLoad(this);
        Debug.logger.logEnabled = true;
	}
	
	void Update()
	{
		switch (curSection) {
			case LaunchSection.Start:
				SingletonObject<LantaVio.Message.MessageMng>.Instance.Init();
                LantaVio.Core.Singleton<UIControl>.Instance.Init();
                LaunchScene.NextSection();
				break;
			case LaunchSection.LoadTable:
                this.gameObject.AddComponent<TableInit>();
                TeachManager.ReadConfigFile();
                Debug.Log("TAbleINIT");
				LaunchScene.NextSection();
				break;
			case LaunchSection.LoadingTable:
				break;
		case LaunchSection.UpdateScene:
                if (!LantaVio.Core.SingletonObject<UpdateGameMng>.Instance.HasCheckPersistentRes)
                {
                    LantaVio.Core.Singleton<UIControl>.Instance.Init();
                    LantaVio.Core.Singleton<UIControl>.Instance.LoadPanel("UpdateGamePanel", "UpdateGamePanel",
                        null, 0, true);
                    StartCoroutine(LantaVio.Core.SingletonObject<UpdateGameMng>.Instance.FetchNetPersistentXML());
                    LantaVio.Core.SingletonObject<UpdateGameMng>.Instance.HasCheckPersistentRes = true;
                }
				break;
		case LaunchSection.LoadScene:
                SingletonObject<LantaVio.Message.MessageMng>.Instance.SendMessage("OnLoadedEnd", "{\"sceneId:\": 0}");
		LaunchScene.NextSection();
				break;
		default:
				break;
		}
	}
	
	public static void NextSection()
	{
		curSection = (LaunchSection)((int)curSection + 1);
	}
	
	private void OnApplicationQuit()
    {
	}
	
	IEnumerator LoadMainScene()
	{
		yield return Application.LoadLevelAsync("LoginScene");
	}
	
	public enum LaunchSection
	{
		Start = 0,
        UpdateScene,
		LoadTable,
		LoadingTable,
		LoadScene,
		End,
	}
}
