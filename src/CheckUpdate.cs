/*
 * MonoBehaviour with empty Start and Update, so attaching it runs nothing.
 */
using UnityEngine;
using IxmetorServer.Message;
using Core;
using LantaVio;
using LantaVio.Table;
using Config;

public class CheckUpdate : MonoBehaviour
{

	void Start () {
	
	}
	
	void Update () {
	
	}
}
