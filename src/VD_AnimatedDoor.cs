/*
 * Door that opens by playing its Take 001 clip and only becomes passable, with its collider turned
 * into a trigger, once the clip has finished; closing plays the clip backwards and makes the door
 * solid at once.
 */
using UnityEngine;

public class VD_AnimatedDoor : VD_Logic
{
	bool Activated = false;

	public VD_AnimatedDoor() {}
	
	public override void Update()
	{
		if(!IsInitialized()) return;
		
		if (!animation.isPlaying && Activated) collider.isTrigger = true;
	}
	
	public void HeyActivated()
	{
		Activated = true;
		
		animation.Play("Take 001");
		animation["Take 001"].speed = 1;
		
		collider.isTrigger = false;
	}
	
	public void HeyDisactivated()
	{
		Activated = false;
		
		Debug.Log("Hey Listen!");
		collider.isTrigger = false;
		
		animation["Take 001"].speed = -1;
		if (!animation.isPlaying) 
		{
			animation.Play("Take 001");
			animation["Take 001"].time = 3.9f;
		}
	}
}
