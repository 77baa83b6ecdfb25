using UnityEngine;
using VD_Math;

public class Test : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		string debugText = string.Empty;

		for (int i = 0; i < Input.touchCount; ++i) {
			Touch touch = Input.GetTouch(i);
			debugText += touch.fingerId + " :: " + touch.phase + " -> ";
		}

		if (debugText != string.Empty) {
			Debug.Log (Time.frameCount + " :: " + debugText);
		}

	}


}
