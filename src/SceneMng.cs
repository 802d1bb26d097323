/*
 * Switches between scenes by integer id. For most ids it loads a Unity scene asynchronously, but
 * for the interactive view over the main scene it changes UI and role state in place. The previous
 * id is kept so that entering MainScene can choose between restoring from the interactive view,
 * resetting the body, or a full reload. mCurScene starts at 0 (Invalid) and is overwritten on
 * every call, even for ids that have no case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LantaVio;
using LantaVio.Core;
using UnityEngine;

public class SceneMng : SingletonObject<SceneMng>
{
    public enum SceneID
    {
        Invalid = 0,
        GuideScene,
        CreateRoleScene,
        RegisterScene,
        MainScene,
        InteractiveScene,
        DialogScene,
        FriendScene,
        FigureScene,
        SettingScene,
        LogoutScene,
        ARScene,
        RoomScene,
    }

    private int mCurScene;

    public void EnterScene(int sceneId)
    {
        // The previous id must be read before it is overwritten, because the MainScene case
        // branches on it. Example: InteractiveScene (5) followed by MainScene (4) shows MainPanel
        // and reverses the tween without loading a scene.
        int backID = mCurScene;
        mCurScene = sceneId;

        switch (sceneId)
        {
            case (int)SceneID.GuideScene:
                StartCoroutine(LoadScene("LoginScene")); break;
            case (int)SceneID.MainScene:
                if (backID == (int)SceneID.InteractiveScene)
                {
                    UIControl.Instance.GetPanel("MainPanel").Show(true);
                    (SceneBase.Instance as MainScene).PlayTween(false);
                    RoleController.Instance.Israndon = true;
                }
                else if (backID == (int)SceneID.MainScene)
                {
                    (SceneBase.Instance as MainScene).ResBody();
                }
                else
                {
                    // Destroys the current role object, when one exists, before the new scene
                    // loads; DialogScene and FriendScene use the same guard.
                    if (RoleController.Instance != null && RoleController.Instance.gameObject != null)
                    {
                        UnityEngine.Object.Destroy(RoleController.Instance.gameObject);
                    }
                    StartCoroutine(LoadScene("MainScene"));
                }
                break;
            case (int)SceneID.DialogScene:
                if (RoleController.Instance != null && RoleController.Instance.gameObject != null)
                {
                    UnityEngine.Object.Destroy(RoleController.Instance.gameObject);
                }
                StartCoroutine(LoadScene("DialogScene")); break;
            case (int)SceneID.CreateRoleScene: break;
            // Stays in the main scene: it hides MainPanel, plays the tween forward, clears
            // Israndon and starts the dialog animation.
            case (int)SceneID.InteractiveScene:
                UIControl.Instance.GetPanel("MainPanel").Hide(true);
                (SceneBase.Instance as MainScene).PlayTween(true);
                RoleController.Instance.Israndon = false;
                RoleController.Instance.PlayDialogAnim();
                Debug.Log("true"); break;
            case (int)SceneID.FriendScene:
                if (RoleController.Instance != null && RoleController.Instance.gameObject != null)
                {
                    UnityEngine.Object.Destroy(RoleController.Instance.gameObject);
                }
                StartCoroutine(LoadScene("FriendScene"));
                break;
            case (int)SceneID.LogoutScene: StartCoroutine(LoadScene("LogoutScene")); break;
            case (int)SceneID.FigureScene:
                UIControl.Instance.GetPanel<FigurePanel>("FigurePanel").TopbtnReset();
                break;
            case (int)SceneID.ARScene:
                StartCoroutine(LoadScene("ARScene"));
                break;
            case (int)SceneID.RoomScene:
                StartCoroutine(LoadScene("RoomScene"));
                break;
        }



    }

    /// <summary>
    /// Yields the async load operation, so the coroutine resumes only after the scene has loaded.
    /// </summary>
    IEnumerator LoadScene(string sceneName)
    {
        Debug.Log("sceneName");
        yield return Application.LoadLevelAsync(sceneName);
    }
}
