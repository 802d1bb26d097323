/*
 * Unity component whose Start and Update methods both have empty bodies.
 */
using UnityEngine;
using LantaVio;
using IxmetorServer.Message;
using Core;
using LantaVio.Table;
using Config;

/// <summary>
/// 读取本地设置
/// </summary>
public class LoadLocalSetting : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
