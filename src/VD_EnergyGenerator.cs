/*
 * Source of electricity. After every reactivation it looks, one receiver at a time, for a path of
 * yellow pixels from a box around itself to a box around the receiver (PathfindingTerrain, spread
 * over frames by the physics manager's yellow iteration budget). A found path connects the
 * receiver, which draws the current along it. Receivers already fed by another generator are left
 * alone; a receiver waits while its terrain or this one's is not read.
 * Each reactivation also checks the paths it feeds: a path cell that is no longer yellow is
 * reported to the physics manager as a cut stroke, so it disconnects only while electricity can
 * be cut.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VD.System
{
	public class VD_EnergyGenerator : VD_EnergyPoint
	{
		#region Fields
		/// <summary>
		/// World size of the box, centred on the generator, whose border cells start the search.
		/// </summary>
		public int widthQuadGenerator = 30;
		public int heightQuadGenerator = 30;
		
		int generatorId = -1;
		List<VD_EnergyReciever> recievers;
		
		PathfindingTerrain pathfinding;
		bool hasToRefresh;
		bool isSearching;
		VD_EnergyReciever currentReciever;
		/// <summary>
		/// Receivers still to try since the last reactivation.
		/// </summary>
		List<VD_EnergyReciever> pendingRecievers;
		
		/// <summary>
		/// The path of each receiver this generator connected, and the terrain of each of its cells.
		/// </summary>
		Dictionary<VD_EnergyReciever, List<TerrainPosition>> recieversPaths;
		Dictionary<VD_EnergyReciever, List<int>> recieversPathsTerrainIds;
		#endregion
		
		#region Initialization
		/// <summary>
		/// Called by the pathfinding module when the level starts, before Initialize.
		/// </summary>
		public void InitializeLevelPathfinding(int id, List<VD_EnergyReciever> levelRecievers)
		{
			generatorId = id;
			recievers = levelRecievers;
		}
		
		public override void Initialize()
		{
			base.Initialize();
			
			pathfinding = new PathfindingTerrain();
			pathfinding.Initialize(this, physicsManager);
			pendingRecievers = new List<VD_EnergyReciever>();
			recieversPaths = new Dictionary<VD_EnergyReciever, List<TerrainPosition>>();
			recieversPathsTerrainIds = new Dictionary<VD_EnergyReciever, List<int>>();
			hasToRefresh = true;
		}
		
		public override void Reset()
		{
			base.Reset();
			isSearching = false;
			hasToRefresh = true;
		}
		#endregion
		
		#region Pathfinding
		/// <summary>
		/// Takes effect on the next update: a search under way is dropped and every receiver is
		/// tried again.
		/// </summary>
		public void ReactivatePathfinding()
		{
			hasToRefresh = true;
		}
		
		protected override LogicState UpdateState()
		{
			UpdatePathfinding();
			return base.UpdateState();
		}
		
		void UpdatePathfinding()
		{
			if (hasToRefresh)
			{
				// A cut found here reactivates this generator again; clearing the flag afterwards
				// takes that request in now.
				CheckIfPathsAreStillYellow();
				hasToRefresh = false;
				isSearching = false;
				pendingRecievers.Clear();
				pendingRecievers.AddRange(recievers);
			}
			
			if (!isSearching)
				SearchNextReciever();
			
			if (isSearching)
				pathfinding.DoNextPathFindingStep();
		}
		
		/// <summary>
		/// Starts the search for the first pending receiver that is not connected and whose terrain,
		/// like this generator's, is read. A search that fails at once (no yellow on the start box)
		/// ends inside RestartPathfinding, so the loop goes on to the next one.
		/// </summary>
		void SearchNextReciever()
		{
			int i = 0;
			while (!isSearching && i < pendingRecievers.Count)
			{
				VD_EnergyReciever reciever = pendingRecievers[i];
				if (reciever.IsConnected())
				{
					pendingRecievers.RemoveAt(i);
				}
				else if (IsTerrainReaded(GetEnergyConnectionTerrain()) && IsTerrainReaded(reciever.GetEnergyConnectionTerrain()))
				{
					pendingRecievers.RemoveAt(i);
					StartPathfinding(reciever);
				}
				else
				{
					i++;
				}
			}
		}
		
		bool IsTerrainReaded(VD_Terrain terrain)
		{
			return terrain != null && terrain.IsReaded();
		}
		
		/// <summary>
		/// RestartPathfinding walks a box whose bottom edge is at the given y and whose middle is at
		/// the given x; both boxes are moved down by half their height so that they are centred on
		/// their energy points.
		/// </summary>
		void StartPathfinding(VD_EnergyReciever reciever)
		{
			currentReciever = reciever;
			isSearching = true;
			
			VD_Terrain terrain = GetEnergyConnectionTerrain();
			VD_Terrain recieverTerrain = reciever.GetEnergyConnectionTerrain();
			TerrainTextureReader reader = terrain.terrainReader;
			TerrainTextureReader recieverReader = recieverTerrain.terrainReader;
			Vector2 pixel = GetEnergyConnectionPixel();
			Vector2 recieverPixel = reciever.GetEnergyConnectionPixel();
			
			int y = (int)pixel.y - (int)(terrain.worldToTerrainPixelFactor.y * heightQuadGenerator) / 2;
			int yReciever = (int)recieverPixel.y - (int)(recieverTerrain.worldToTerrainPixelFactor.y * reciever.heightQuadReciever) / 2;
			
			pathfinding.RestartPathfinding((int)pixel.x, y, (int)recieverPixel.x, yReciever, ref reader, ref recieverReader, widthQuadGenerator, heightQuadGenerator, reciever.widthQuadReciever, reciever.heightQuadReciever);
		}
		
		/// <summary>
		/// Called by PathfindingTerrain when the search for currentReciever ends. The path (receiver
		/// end first) is copied, since the search reuses its list.
		/// </summary>
		public void SetPathFindingEnded(bool found)
		{
			isSearching = false;
			
			if (found && !currentReciever.IsConnected())
			{
				List<TerrainPosition> path = new List<TerrainPosition>(pathfinding.closedFinishList);
				List<int> pathTerrainIds = new List<int>();
				for (int i = 0; i < path.Count; i++)
				{
					pathTerrainIds.Add(path[i].reader.GetTerrainId());
				}
				recieversPaths[currentReciever] = path;
				recieversPathsTerrainIds[currentReciever] = pathTerrainIds;
				
				currentReciever.ConnectToGenerator(generatorId, ref path, transform.position);
				isConnected = true;
			}
		}
		
		/// <summary>
		/// For each receiver this generator feeds, finds the first path cell, on a read terrain, that
		/// is no longer yellow and reports a one-cell quad there as cut.
		/// </summary>
		void CheckIfPathsAreStillYellow()
		{
			isConnected = false;
			for (int i = 0; i < recievers.Count; i++)
			{
				if (recievers[i].IsConnected(generatorId))
				{
					List<TerrainPosition> path = recieversPaths[recievers[i]];
					List<int> pathTerrainIds = recieversPathsTerrainIds[recievers[i]];
					bool isCut = false;
					for (int c = 0; c < path.Count && !isCut; c++)
					{
						VD_Terrain terrain = physicsManager.GetLevelTerrain(pathTerrainIds[c]);
						if (terrain.IsReaded() && terrain.GetColor(path[c].x, path[c].y) != TerrainColor.Yellow)
						{
							isCut = true;
							Vector3 cellPosition = new Vector3(terrain.CalculateTerrainX(path[c].x), terrain.CalculateTerrainH(path[c].y), 0f);
							physicsManager.CheckIfElectricityPathHasBeenCut(new VD_Quad(cellPosition, physicsManager.pathfindingReduction * terrain.terrainPixelToWorldFactor.x, physicsManager.pathfindingReduction * terrain.terrainPixelToWorldFactor.y));
						}
					}
				}
				isConnected = isConnected || recievers[i].IsConnected(generatorId);
			}
		}
		#endregion
	}
}
