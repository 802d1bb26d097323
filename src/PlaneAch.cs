using UnityEngine;

public class PlaneAch : MonoBehaviour {
    float x;
    float y;
    float z;
    Vector3 planeS = new Vector3();
    Vector3 replane = new Vector3(0.48f, 0.48f, 0.82f);
	// Use this for initialization
	void Start () {

        this.transform.localScale = replane;
        // Screens wider than 0.6 (e.g. 768x1024 = 0.75) get 1.33x scale, so 0.48 becomes about
        // 0.64.
        if((float)Screen.width/(float)Screen.height>(float)0.6f){
            planeS = this.transform.localScale*1.33f;
            this.transform.localScale = planeS;
        }
	}
	
	// Update is called once per frame
	void Update () {
	}
}
