/*
 * Moves an object up and down about its starting height, between initialPos.y - unitsUp and
 * initialPos.y + unitsUp, easing in and out. It starts out moving down and flips direction each
 * time it passes an extreme.
 */
using UnityEngine;

public class VD_World00MoveTide : MonoBehaviour
{
	public int unitsUp = 10;
	public float spd = 5;
	
	private Vector3 initialPos;
	private bool upping;
	
	void Start()
	{
		initialPos = transform.position;
	}
	
	void Update () 
	{
		if(upping)
		{
			Vector3 up = transform.position;
			
			if(transform.position.y < initialPos.y )
			{
				// The step scales with the distance to the extreme it is leaving while below the
				// middle, and to the extreme it is heading for while above it, so it is fastest
				// near the middle. The extra 0.01 per frame keeps it moving where that distance is
				// 0. With unitsUp 10, spd 5 and a 0.02 s frame, the step is 0.51 at the middle and
				// 0.06 one unit below the top.
				up.y += Time.deltaTime * spd * Mathf.Abs(initialPos.y - unitsUp - up.y) * 0.5f + 0.01f;
			}
			else
			{
				up.y += Time.deltaTime * spd * Mathf.Abs(initialPos.y + unitsUp - up.y) * 0.5f + 0.01f;
			}
			
			transform.position = up;
			if(initialPos.y + unitsUp < transform.position.y)
			{
				upping = false;
				
				// After crossing the top, it is nudged back down by spd * deltaTime before it
				// starts falling.
				up.y -= Time.deltaTime * spd;
				transform.position = up;
			}
		}
		else
		{
			Vector3 down = transform.position;
			
			if(transform.position.y > initialPos.y )
			{
				down.y -= Time.deltaTime * spd * Mathf.Abs(initialPos.y + unitsUp - down.y) * 0.5f + 0.01f;
			}
			else
			{
				down.y -= Time.deltaTime * spd * Mathf.Abs(initialPos.y - unitsUp - down.y) * 0.5f + 0.01f;
			}
			
			transform.position = down;
			if(initialPos.y - unitsUp > transform.position.y)
			{
				upping = true;
				
				down.y += Time.deltaTime * spd;
				transform.position = down;
			}
		}
	}
}
