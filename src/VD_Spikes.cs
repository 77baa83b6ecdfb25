/*
 * Spike trap that kills any physics body entering its trigger, and that, when movingSpikes is set,
 * loops on each idle update through waiting, extending, holding and retracting. Initialize must
 * run first, because it stores the rest position, the wait timers and the limit maxY that NextMove
 * and Pulse read. A managed trap stays extended until Pulse is called from outside.
 */
using UnityEngine;

public class VD_Spikes : VD_LogicTrigger 
{
	//Variables que el hijo NO debe configurar:
	//------------------------------------------
	public float zPosition = -4.9f;
	
	VD_PhysicsTrigger trig;
	public bool movingUp = true;
	public bool movingSpikes = false;
	public float timeStopped = 2;
	public float timeStoppedTop = 2;
	float timeStoppedAct = 0;
	float timeStoppedTotTop = 0;
	[System.NonSerialized] public bool returning = false;
	public Vector3 initPos;
	bool moving = false;
	[System.NonSerialized] public float maxY = 0;
	public bool isManaged = false;
	//------------------------------------------
	
	public override void Initialize()
	{
		// Children are moved to zPosition so all spike graphics share one depth; their x and y are
		// kept.
		foreach(Transform child in transform)
		{
			GameObject childGO = child.gameObject;
			childGO.transform.position = new Vector3(childGO.transform.position.x,
			                                         childGO.transform.position.y, zPosition);
		}

		
		trig = (VD_PhysicsTrigger)this.GetComponent(typeof(VD_PhysicsTrigger));
		initPos = this.transform.position;
		
		timeStoppedAct = timeStopped;
		timeStoppedTotTop = timeStoppedTop;
		
		// The limit is a fixed 20 units from rest in the travel direction; for example, initPos.y
		// 5 moving up gives maxY 25.
		if (movingUp) maxY = initPos.y + 20;
		else maxY = initPos.y - 20;
		
		base.Initialize();
	}
	
	public override void OnActivated()
	{
		
	}
	
	public float GetMaxY ()
	{
		return maxY;
	}

	protected override void PhysicsTriggerEnter(VD_Physics col)
	{
		// Receivers are optional, so bodies without KillIt are ignored.
		col.SendMessageUpwards("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
		base.PhysicsTriggerEnter(col);
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case (LogicState.Idle):
			if (movingSpikes) NextMove();
				break;
		}
		return currentState;
	}
	
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{

		}
		
		base.ChangeState(newState);
	}	
	
	/// <summary>
	/// While still, timeStoppedAct counts down; at zero the trap extends at 60 units/s and retracts
	/// at 20 units/s. With the limit 20 units away, rising takes about a third of a second and
	/// returning takes about one second.
	/// </summary>
	public void NextMove()
	{
		if (timeStoppedAct <= 0)
		{
			moving = true;
			gameWorldManager.PlayFx("Spikes", GetFxGameObject());
		}
		
		if (moving)
		{
			Vector3 vel;
			vel.x = transform.position.x; vel.z = transform.position.z;
			
			if (movingUp)
			{
				if (returning) vel.y = transform.position.y - Time.deltaTime * 20;
				else vel.y = transform.position.y + Time.deltaTime * 60;
			}
			else
			{
				if (returning) vel.y = transform.position.y + Time.deltaTime * 20;
				else vel.y = transform.position.y - Time.deltaTime * 60;
			}
			
			trig.MoveToPosition(vel);
			
			timeStoppedAct = timeStoppedAct + Time.deltaTime;
			
			// Past the limit the spikes are held at one unit beyond maxY while the top timer runs;
			// only unmanaged traps start returning when it expires.
			if (vel.y > maxY && movingUp && !returning)
			{
				vel.y = maxY + 1f;
				trig.MoveToPosition(vel);
				
				timeStoppedTotTop = timeStoppedTotTop - Time.deltaTime;
				if (timeStoppedTotTop <= 0 && !isManaged)
				{
					timeStoppedTotTop = timeStoppedTop;
					returning = true;
				}
			}
			else if (vel.y < maxY && !movingUp && !returning) 
			{
				vel.y = maxY - 1f;
				trig.MoveToPosition(vel);
				
				timeStoppedTotTop = timeStoppedTotTop - Time.deltaTime;
				if (timeStoppedTotTop <= 0 && !isManaged)
				{
					timeStoppedTotTop = timeStoppedTop;
					returning = true;
				}
			}
			
			// Back at or beyond rest, the trap snaps to initPos and rearms the wait timer, which
			// restarts the cycle.
			if (vel.y <= initPos.y && movingUp)
			{
				moving = false;
				timeStoppedAct = timeStopped;
				returning = false;
				trig.MoveToPosition(initPos);
			}
			else if (vel.y >= initPos.y && !movingUp) 
			{
				moving = false;
				timeStoppedAct = timeStopped;
				returning = false;
				trig.MoveToPosition(initPos);
			}
			
		}
		else timeStoppedAct = timeStoppedAct - Time.deltaTime;
	}
	
	public void Pulse()
	{
		if (transform.position.y >= maxY && movingUp && !returning) returning = true;
		else if (transform.position.y <= maxY && !movingUp && !returning) returning = true;
	}
}
