/*
 * Starts building the table pool on Awake and polls HasBuilt each frame. Once it is built, it
 * sends OnLoadedEnd with sceneId -1 a single time and disables itself.
 */
using UnityEngine;
using LantaVio.Core;
using LantaVio.Table;
using LantaVio.Message;
using LantaVio;

public class TableInit : MonoBehaviour
{

	void Awake ()
	{
		StartCoroutine (TablePool.Instance.Build ());
	}
	
	void Update ()
	{
		if (TablePool.Instance.HasBuilt) {
			Debug.Log ("Table Pool Build Successful!!!");
		    SingletonObject<MessageMng>.Instance.SendMessage("OnLoadedEnd", "{\"sceneId:\": -1}");
			enabled = false;
		}
	}
}
