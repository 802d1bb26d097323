/*
 * Holds the most recently awakened scene in a static slot that other scripts type-check and cast.
 */
using UnityEngine;
using LantaVio;
using LantaVio.Core;

public class SceneBase : MonoBehaviour {

	protected static SceneBase _instance;

	public static SceneBase Instance {
		
		get {
			return _instance;
		}

	}


	void Awake()
	{
		_instance = this;
	}

	public virtual void BackToScene(){
		
	}

}
