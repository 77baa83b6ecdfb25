/*
 * The physics manager's link to the level's energy points. InitializeLevel collects every
 * generator and receiver of the scene and numbers the generators (a receiver names the generator
 * that feeds it by that number). A change of the terrain colours reactivates the pathfinding of
 * every generator; a receiver that loses its current reactivates only its generator's. A stroke
 * that may have cut a current is passed to every receiver, which disconnects when its path runs
 * through the stroke.
 */
using UnityEngine;
using System.Collections.Generic;
using VD.System;

public class VD_PathfindingModule {
	
	#region Fields
	/// <summary>
	/// Index = generator id.
	/// </summary>
	List<VD_EnergyGenerator> generators;
	List<VD_EnergyReciever> recievers;
	#endregion
	
	public VD_PathfindingModule() {
		generators=new List<VD_EnergyGenerator>();
		recievers=new List<VD_EnergyReciever>();
	}
	
	#region Level
	/// <summary>
	/// Runs before the logic objects are initialized, so every generator has its id and the
	/// receivers list before its own Initialize.
	/// </summary>
	public void InitializeLevel() {
		generators.Clear();
		recievers.Clear();
		
		UnityEngine.Object[] allRecievers = GameObject.FindObjectsOfType(typeof(VD_EnergyReciever));
		foreach(UnityEngine.Object obj in allRecievers) {
			recievers.Add((VD_EnergyReciever)obj);
		}
		
		UnityEngine.Object[] allGenerators = GameObject.FindObjectsOfType(typeof(VD_EnergyGenerator));
		foreach(UnityEngine.Object obj in allGenerators) {
			VD_EnergyGenerator generator = (VD_EnergyGenerator)obj;
			generator.InitializeLevelPathfinding(generators.Count, recievers);
			generators.Add(generator);
		}
	}
	#endregion
	
	#region Pathfinding
	public void ReactivatePathfinding() {
		for(int i=0;i<generators.Count;i++) {
			generators[i].ReactivatePathfinding();
		}
	}
	
	public void ReactivatePathfinding(int generatorId) {
		generators[generatorId].ReactivatePathfinding();
	}
	
	/// <summary>
	/// electricityRemoved is a stroke painted over the terrain: a current that has a point inside
	/// it is cut.
	/// </summary>
	public void CheckIfElectricityPathHasBeenCut(VD_Quad electricityRemoved) {
		for(int i=0;i<recievers.Count;i++) {
			recievers[i].CheckIfElectricityPathHasBeenCut(electricityRemoved);
		}
	}
	
	/// <summary>
	/// electricityRemoved is the quad whose paint is kept: a current that has a point outside it is
	/// cut.
	/// </summary>
	public void CheckIfElectricityPathHasBeenCutOutside(VD_Quad electricityRemoved) {
		for(int i=0;i<recievers.Count;i++) {
			recievers[i].CheckIfElectricityPathHasBeenCutOutside(electricityRemoved);
		}
	}
	#endregion
}
