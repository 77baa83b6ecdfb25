	/*
	 * Walks a character through a looping list of nodes using x positions only. Each call reports
	 * whether to move right or left toward the current node, and advances to the next node once
	 * within 3 units of it. SetNodeWithCurrentDirection picks a node ahead in the facing
	 * direction. If none exists, the patrol is marked lost and simply follows the facing until
	 * Reset or a later successful pick.
	 */
	using UnityEngine;
using System.Collections.Generic;

public class VD_Patrol :MonoBehaviour {
	public List<VD_Node> Nodes;
	int currentNode = 0;
	bool lostTrajectory = false;
	
	int cantchange = 10;
	
	public void Reset() {
		SetFirstNode();
		lostTrajectory = false;
	}
	
	public MoveDirection FGetDirectionFromPosition(Vector3 pos, bool isLookingRight)
	{
		if ((lostTrajectory == false))
		{
			// A node counts as reached strictly within 3 units, so a node at x 100 counts for
			// pos.x above 97 and below 103.
			if (pos.x +3 > Nodes[currentNode].transform.position.x && pos.x-3 < Nodes[currentNode].transform.position.x) 
			{
				SetNextNode();
				cantchange = 10;
			}

			if (cantchange >0 ) 
			{
				cantchange--;
			}
			
			if (Nodes[currentNode].transform.position.x > pos.x) return MoveDirection.Right;
			
			return MoveDirection.Left;
		}
		else 
		{
			if (isLookingRight) return MoveDirection.Right;
			
			return MoveDirection.Left;		
		}
	}
	
	void SetFirstNode()
	{
		currentNode = 0;
	}
	
	void SetNextNode() {
		currentNode++;
		// The index wraps from the last node back to 0, so with 3 nodes the order is 0, 1, 2, 0.
		if (currentNode > Nodes.Count-1) currentNode = 0;
	}
	
	public int GetNode() {
		return currentNode;	
	}
	
	public void SetNodeWithCurrentDirection(Vector3 currentPosition, bool isLookingRight) {
		int i;
		bool found = false;
		if (isLookingRight) {
			 // The scan goes in list order, so it picks the first listed node with a greater x,
			 // not the nearest one. Facing left picks the first listed node with a smaller x.
			 for (i = 0; i<Nodes.Count && !found ; i++) {
				if (currentPosition.x < Nodes[i].transform.position.x) {
					currentNode = i;
					found = true;
				}
			}
		} else if (isLookingRight == false) {
			for (i = 0; i<Nodes.Count && found == false ; i++) {
				if (currentPosition.x > Nodes[i].transform.position.x) {
					currentNode = i;
					found = true;
				}
			}
		}
		if (found == false) lostTrajectory = true;
		else lostTrajectory = false;
	} 
}
