using UnityEngine;

public class TocarShader : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Time.frameCount == 1)
		{
		}

		Color proofColor = this.renderer.material.GetColor("_Color");
		Debug.Log("proofColor: " + proofColor);
	}
}
