/*
 * MonoBehaviour whose Start and Update hooks both have empty bodies.
 */
using UnityEngine;
using LantaVio;
using IxmetorServer.Message;
using Core;
using LantaVio.Table;
using Config;

public class FetchChannelInfo : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
