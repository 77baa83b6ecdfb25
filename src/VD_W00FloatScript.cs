/*
 * Rocks an object about its z axis each frame, either spinning at a steady spd degrees per second
 * in one direction or swinging back and forth. In the swinging mode, two countdowns, diminUp and
 * diminDown, time the two directions, and the rotation slows as each one runs out. Initialize
 * draws spd between range1 and range2 and primes the countdowns. Update does nothing before
 * Initialize has run or while canUpdate is false.
 */
using UnityEngine;

public class VD_W00FloatScript : VD_Logic
{
	public float spd = 10;
	public float up = 25;
	public float down = 25;
	private float diminUp;
	private float diminDown;
	private bool upB = true;
	public bool onlyOneDir;
	public bool onlyOneDirLeft = true;
	public float range1 = 1;
	public float range2 = 2;
	
	public override void Reset ()
	{
		base.Reset ();
	}
	
	public override void Initialize ()
	{
		SetInitialParameters();
		base.Initialize ();
	}

	public override void Update ()
	{
		if(!IsInitialized())
			return;
			
		if(canUpdate)	
		{
			if(onlyOneDir)
			{
				// onlyOneDirLeft decreases the z angle; otherwise the angle increases.
				if(onlyOneDirLeft)
				{
					transform.rotation = Quaternion.Euler( new Vector3(
						transform.rotation.eulerAngles.x,
						transform.rotation.eulerAngles.y, 
						transform.rotation.eulerAngles.z - spd * Time.deltaTime)
					);
				}
				else
				{
					transform.rotation = Quaternion.Euler( new Vector3(
						transform.rotation.eulerAngles.x,
						transform.rotation.eulerAngles.y, 
						transform.rotation.eulerAngles.z + spd * Time.deltaTime)
					);
					
				}
			}
			else
			{
				if(upB)
				{
					// The countdown always falls at full spd, while the rotation slows to 40%
					// below a quarter of up and to 10% below a twentieth. With up 25 and spd 10,
					// the full-speed stretch lasts 1.875 s and turns 18.75°, the 40% stretch 0.5 s
					// and 2°, and the last 0.125 s and 0.125°, about 20.9° in all.
					diminUp -= spd * Time.deltaTime;
					
					if(diminUp > up * 0.25f)
					{
						transform.rotation = Quaternion.Euler( new Vector3(
							transform.rotation.eulerAngles.x,
							transform.rotation.eulerAngles.y, 
							transform.rotation.eulerAngles.z - spd * Time.deltaTime)
						);
					}
					if(diminUp < up * 0.25f && diminUp > up * 0.05f)
					{
						transform.rotation = Quaternion.Euler( new Vector3(
							transform.rotation.eulerAngles.x,
							transform.rotation.eulerAngles.y, 
							transform.rotation.eulerAngles.z - spd * Time.deltaTime * 0.4f )
						);
					}
					if(diminUp < up * 0.05f)
					{
						transform.rotation = Quaternion.Euler( new Vector3(
							transform.rotation.eulerAngles.x,
							transform.rotation.eulerAngles.y, 
							transform.rotation.eulerAngles.z - spd * Time.deltaTime * 0.1f)
						);
					}
					if(diminUp < 0)
					{
						// The countdown is reloaded and the direction flipped, and the !upB block
						// below then runs in this same frame.
						diminUp = up;
						upB = false;
					}
				}
				
				// Mirrors the upward phase using down and diminDown, turning the other way.
				if(!upB)
				{
					diminDown -= spd * Time.deltaTime;
						
					if(diminDown > down * 0.25f)
					{
						transform.rotation = Quaternion.Euler( new Vector3(
							transform.rotation.eulerAngles.x,
							transform.rotation.eulerAngles.y, 
							transform.rotation.eulerAngles.z + spd * Time.deltaTime)
						);
					}
					if(diminDown <= down * 0.25f && diminDown > down * 0.05f)
					{
						transform.rotation = Quaternion.Euler( new Vector3(
							transform.rotation.eulerAngles.x,
							transform.rotation.eulerAngles.y, 
							transform.rotation.eulerAngles.z + spd * Time.deltaTime * 0.4f )
						);
					}
					if(diminDown <= down * 0.05f)
					{
						transform.rotation = Quaternion.Euler( new Vector3(
							transform.rotation.eulerAngles.x,
							transform.rotation.eulerAngles.y, 
							transform.rotation.eulerAngles.z + spd * Time.deltaTime* 0.1f)
						);
					}
					if(diminDown < 0)
					{
						diminDown = down;
						upB = true;
					}
				}
			}
				
			base.Update ();
		}
	}
	
	/// <summary>
	/// diminUp starts at half of up, so the first up swing begins partway through its countdown.
	/// </summary>
	public void SetInitialParameters()
	{
		spd = Random.Range(range1, range2);
		diminUp = up * 0.5f;
		diminDown = down;
	}
}
