/*
 * Unity component with empty Start and Update bodies, so it performs no work.
 */
using UnityEngine;
using LantaVio;
using IxmetorServer.Message;
using Core;
using LantaVio.Table;
using Config;

/// <summary>
/// 检查客户端版本
/// </summary>
public class CheckVersion : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
