/*
 * MonoBehaviour with empty Start and Update, so it runs nothing.
 */
using UnityEngine;

public class LoadMainScene : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
