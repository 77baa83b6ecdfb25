/*
 * Gives the particle the world paint material at level start if it has none, and clears it at
 * level end.
 */
using UnityEngine;

public class VD_LogicParticlePaint : VD_LogicParticle {
	
	public override void InitializeLevel ()
	{
		base.InitializeLevel ();
		
		if (renderer.sharedMaterial == null)
		{
			renderer.sharedMaterial = gameWorldManager.GetWorldPaintParticleMaterial();
		}
	}
	
	public override void EndLevel()
	{
		base.EndLevel();
		renderer.sharedMaterial = null;
	}
}
