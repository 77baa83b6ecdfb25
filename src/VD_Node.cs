/*
 * A waypoint that VD_Patrol reads through its transform. It holds only a sphere radius and a
 * color.
 */
using UnityEngine;

public class VD_Node : MonoBehaviour
{
	public int sphereRadius = 10;
	public Color gizmosColor = Color.cyan;
}
