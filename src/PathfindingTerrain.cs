/*
 * Runs a best-first search over the yellow (walkable) pixels of terrain images, spread over
 * several frames. RestartPathfinding snaps the start and goal to the reduction grid. It fills the
 * open list with every yellow cell on the start rectangle's border and fills the target list with
 * cells on the goal rectangle's border. DoNextPathFindingStep then calls
 * DoNextPathFindingIteration, which pops the lowest-cost cell, stops when that cell matches any
 * target, and otherwise enqueues its four neighbours one reduction step away. Each closed cell
 * records its parent's closed-list index, so a found route can be walked back into
 * closedFinishList, and outcomes reach the generator through SetPathFindingEnded.
 */
using System;
using Core.System;
using System.Collections.Generic;
using UnityEngine;
using VD.System;


public class PathfindingTerrain {
	
	public VD_EnergyGenerator source;
	public bool debugging=false;
    /// <summary>
    /// Cells waiting to be expanded, ordered by h through TerrainPosition.CompareTo.
    /// </summary>
    public PriorityQueue<TerrainPosition> openList=new PriorityQueue<TerrainPosition>();
	/// <summary>
	/// Expanded cells in the order they were expanded; a cell's parent field is an index into this
	/// list.
	/// </summary>
	public List<TerrainPosition> closedList=new List<TerrainPosition>();
	/// <summary>
	/// The route from goal back to start, filled only when a target is reached.
	/// </summary>
	public List<TerrainPosition> closedFinishList=new List<TerrainPosition>();
	
	/// <summary>
	/// Cells on the goal border; entry 0 is the snapped goal corner and is the point every
	/// heuristic measures to.
	/// </summary>
	List<TerrainPosition> targetCell=new List<TerrainPosition>();
	TerrainColor final;
	TerrainPosition startingCell;
	/// <summary>
	/// Cap on neighbour insertions before a search is given up.
	/// </summary>
	int maxIterations=5000;
	VD_PhysicsManager physicsManager;
	
	float profilerTime;
	/// <summary>
	/// Counts InsertPositionToOpenList calls of the current search; reset when a search restarts
	/// and when it passes the cap.
	/// </summary>
	int actualIterations = 0;

	
	public PathfindingTerrain ()	{
		
	}

	/// <summary>
	/// Must run before any search, because every grid and terrain lookup goes through
	/// physicsManager.
	/// </summary>
	public void Initialize(VD_EnergyGenerator generator, VD_PhysicsManager pm) {
		
		this.source = generator;
		openList=new PriorityQueue<TerrainPosition>();
		closedList=new List<TerrainPosition>();
		targetCell=new List<TerrainPosition>();
		physicsManager=pm;
	}


	public void Reset() {
	}
	
	/// <summary>
	/// Rounds down to a multiple of pathfindingReduction: 37 with a reduction of 8 gives 32.
	/// Integer division truncates toward zero, so -5 gives 0.
	/// </summary>
	private int CorrectCellNumberByReduction(int cellNumber) {
		return ((cellNumber/physicsManager.pathfindingReduction)*physicsManager.pathfindingReduction);	
	}
	
	private TerrainPosition CorrectTerrainPositionByReduction(TerrainPosition terrainPosition) {
		terrainPosition.x=CorrectCellNumberByReduction(terrainPosition.x);
		terrainPosition.y=CorrectCellNumberByReduction(terrainPosition.y);
		return terrainPosition;
	}
	
	/// <summary>
	/// Lets the level terrain adjust the position first, then snaps the adjusted result to the
	/// grid.
	/// </summary>
	private TerrainPosition CalculateProperTerrainPositions(TerrainPosition terrainPosition) {
		return CorrectTerrainPositionByReduction(physicsManager.GetLevelTerrain(terrainPosition.reader.GetTerrainId()).CalculateProperTerrainPositions(terrainPosition));
	}
	
	/// <summary>
	/// Only yellow cells enter the open list, and each enters only once: Contains uses
	/// TerrainPosition.Equals, so a cell with the same x, y and terrain but a different parent
	/// counts as a duplicate. The counter rises on every call, walkable or not.
	/// </summary>
	void InsertPositionToOpenList(TerrainPosition positionToInsert) {
		if (positionToInsert.reader.GetTerrainColor(positionToInsert.x, positionToInsert.y)==TerrainColor.Yellow) {
	                positionToInsert.h=GetHeuristic(positionToInsert,targetCell[0]);
					if (!closedList.Contains(positionToInsert)
						&& !openList.Contains(positionToInsert)) {
					    openList.Enqueue (positionToInsert);
	                }
	            }
		actualIterations++;
	}

	/// <summary>
	/// Runs one batch of the search and returns whether to continue next frame. Result 2 reports
	/// failure and 3 reports success to the generator, and both return false. Result 1, the
	/// per-frame limit, returns true.
	/// </summary>
	public bool DoNextPathFindingStep() {
		
		float startingTime = Time.realtimeSinceStartup;
		
		int result = DoNextPathFindingIteration();
		
		float elapsedTime = Time.realtimeSinceStartup - startingTime;
		
		
		if (result==2) {
				source.SetPathFindingEnded(false);
				return false;
		}
		if (result==3) {
				source.SetPathFindingEnded(true);
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Fills targetCell with cells along the border of the goal rectangle; width and height arrive
	/// in world units and are scaled to pixels. From the snapped centre x, one grid step lower in
	/// y, it steps left, then up, then right r times and down r2 times, adding each visited cell.
	/// found becomes true if any checked cell is yellow. Example: a width of 16 pixels with
	/// reduction 8 gives two left moves, r = 3, so three right moves.
	/// </summary>
	public bool PrepareEndPathfinding( bool found,TerrainPosition targetCell1,int width, int height) {
		
		VD_Terrain terrain=physicsManager.GetLevelTerrain(targetCell1.reader.GetTerrainId());
		width=(int) (terrain.worldToTerrainPixelFactor.x*width);
		height=(int) (terrain.worldToTerrainPixelFactor.y*height);
		
		int width1=width;
		int height1=height;
		targetCell1.x=CorrectCellNumberByReduction(targetCell1.x+width1/2);
		int r=0;
		int r2=0;
		
		bool end=false;
		targetCell1.y=targetCell1.y-physicsManager.pathfindingReduction;
		while (!end) {
			
			if (targetCell1.reader.GetTerrainColor(targetCell1.x,targetCell1.y)==TerrainColor.Yellow) {
				found=true;
			}
			width1=width1-physicsManager.pathfindingReduction;
			if (width1<0) {
				end=true;
				width1=width1+physicsManager.pathfindingReduction;
				
			}
			else {
				targetCell1.x=targetCell1.x-physicsManager.pathfindingReduction;
				targetCell1 = CalculateProperTerrainPositions(targetCell1);
				targetCell.Add(targetCell1);	
			}
			r=r+1;
		}
		end=false;
		while (!end) {
			
			if (targetCell1.reader.GetTerrainColor(targetCell1.x, targetCell1.y)==TerrainColor.Yellow) {
				found=true;
			}
			height1=height1-physicsManager.pathfindingReduction;
			if (height1<0) {
				end=true;
				height1=height1-physicsManager.pathfindingReduction;
			}
			else {
				targetCell1.y=targetCell1.y+physicsManager.pathfindingReduction;
				targetCell1 = CalculateProperTerrainPositions(targetCell1);
				targetCell.Add(targetCell1);	
			}
			r2=r2+1;
		}
			
		while (r>0) {
			
			if (targetCell1.reader.GetTerrainColor(targetCell1.x,targetCell1.y)==TerrainColor.Yellow) {
				found=true;
			}
			width1=width1+physicsManager.pathfindingReduction;
			targetCell1.x=targetCell1.x+physicsManager.pathfindingReduction;
			targetCell1 = CalculateProperTerrainPositions(targetCell1);
			targetCell.Add(targetCell1);	
			r=r-1;
		}
		
		while (r2>0) {
			
			if (targetCell1.reader.GetTerrainColor(targetCell1.x, targetCell1.y)==TerrainColor.Yellow) {
				found=true;
			}
			height1=height1+physicsManager.pathfindingReduction;
			targetCell1.y=targetCell1.y-physicsManager.pathfindingReduction;
			targetCell1 = CalculateProperTerrainPositions(targetCell1);
			targetCell.Add(targetCell1);	
			r2=r2-1;
		}
		
		return found;
		
	}
	
	/// <summary>
	/// Walks the same border path around the start rectangle, but enqueues each yellow cell as a
	/// root instead of storing it. Each root is costed against targetCell[0], so the goal must
	/// already be in the list. The first yellow cell found calls openList.Remake() before it is
	/// enqueued.
	/// </summary>
	public bool PrepareStartPathfinding(bool found,TerrainPosition startingCell,int width, int height) {
		
		VD_Terrain terrain=physicsManager.GetLevelTerrain(startingCell.reader.GetTerrainId());
		width=(int) (terrain.worldToTerrainPixelFactor.x*width);
		height=(int) (terrain.worldToTerrainPixelFactor.y*height);
		
		int width1=width;
		int height1=height;
		bool first=true;
		startingCell.x=CorrectCellNumberByReduction(startingCell.x+width1/2);
		int r=0;
		int r2=0;
		
		bool end=false;
		startingCell.y=startingCell.y-physicsManager.pathfindingReduction;
		while (!end) {
			
			if (startingCell.reader.GetTerrainColor(startingCell.x,startingCell.y)==TerrainColor.Yellow) {
				if (first) {//para cazar el primero
					first=false;
					openList.Remake();	
				}
				
				startingCell.h=GetHeuristic(startingCell,targetCell[0]);
				// A parent of -1 is what ends the walk-back loop in DoNextPathFindingIteration.
				startingCell.parent=-1;
				openList.Enqueue (startingCell);
				found=true;
			}
			width1=width1-physicsManager.pathfindingReduction;
			if (width1<0) {
				end=true;
				width1=width1+physicsManager.pathfindingReduction;
			}
			else {
				startingCell.x=startingCell.x-physicsManager.pathfindingReduction;
				startingCell = CalculateProperTerrainPositions(startingCell);
			}
			r=r+1;
		}
		end=false;
		while (!end) {
			if (startingCell.reader.GetTerrainColor(startingCell.x, startingCell.y)==TerrainColor.Yellow) {
				if (first) {//para cazar el primero
					first=false;
					openList.Remake();	
				}
				
				startingCell.h=GetHeuristic(startingCell,targetCell[0]);
				startingCell.parent=-1;
				openList.Enqueue (startingCell);
				found=true;
			}
			height1=height1-physicsManager.pathfindingReduction;
			if (height1<0) {
				end=true;
				height1=height1-physicsManager.pathfindingReduction;
			}
			else {
				startingCell.y=startingCell.y+physicsManager.pathfindingReduction;
				startingCell = CalculateProperTerrainPositions(startingCell);
			}
			r2=r2+1;
		}
			
		while (r>0) {
			if (startingCell.reader.GetTerrainColor(startingCell.x,startingCell.y)==TerrainColor.Yellow) {
				if (first) {//para cazar el primero
						first=false;
					openList.Remake();	
				}
				startingCell.h=GetHeuristic(startingCell,targetCell[0]);
				startingCell.parent=-1;
				openList.Enqueue (startingCell);
				found=true;
			}
			width1=width1+physicsManager.pathfindingReduction;
			startingCell.x=startingCell.x+physicsManager.pathfindingReduction;
			startingCell = CalculateProperTerrainPositions(startingCell);
			r=r-1;
		}
		
		while (r2>0) {
			if (startingCell.reader.GetTerrainColor(startingCell.x, startingCell.y)==TerrainColor.Yellow) {
				if (first) {//para cazar el primero
					first=false;
					openList.Remake();	
				}
				startingCell.h=GetHeuristic(startingCell,targetCell[0]);
				startingCell.parent=-1;
				openList.Enqueue (startingCell);
				found=true;
			}
			height1=height1+physicsManager.pathfindingReduction;
			startingCell.y=startingCell.y-physicsManager.pathfindingReduction;
			startingCell = CalculateProperTerrainPositions(startingCell);
			r2=r2-1;
		}
		return found;
		
	}
	
	
	/// <summary>
	/// Snaps both corners to the grid (j and jF are x, i and iF are y), clears every list and seeds
	/// the start and goal borders. If the start border has no yellow cell, the goal border is still
	/// built, but failure is reported at once.
	/// </summary>
	public void RestartPathfinding(int j, int i,int jF, int iF,ref TerrainTextureReader initialReader, ref TerrainTextureReader finalReader, int width, int height,int widthR, int heightR) {
		
		j=CorrectCellNumberByReduction(j);	
		i=CorrectCellNumberByReduction(i);
		jF=CorrectCellNumberByReduction(jF);
		iF=CorrectCellNumberByReduction(iF);
		targetCell.Clear();
		
		startingCell=new TerrainPosition(j,i,initialReader,-1);
		TerrainPosition targetCell1=new TerrainPosition(jF,iF,finalReader,-1);
		// Entry 0 must exist before PrepareStartPathfinding runs, because it measures the
		// heuristic to this cell.
		targetCell.Add(targetCell1);
		
		openList.Clear();
		closedList.Clear();
		closedFinishList.Clear();
		profilerTime=0;
		actualIterations=0;
		
		bool found=false;
		
		found=PrepareStartPathfinding(found,startingCell,width,height);
		if (found) {
			found=PrepareEndPathfinding(found,targetCell1,widthR,heightR);
		}
		else {
			PrepareEndPathfinding(found,targetCell1,widthR,heightR);
		}
		if (!found) {
			source.SetPathFindingEnded(false);
		}
	}
	
	/// <summary>
	/// Returns 3 when a target is popped. Returns 1 when the frame's iteration budget is spent; the
	/// open and closed lists are kept, so the next call resumes. Returns 2 when more than
	/// maxIterations insertions have happened or the open list empties.
	/// </summary>
	public int DoNextPathFindingIteration() {
		
		TerrainPosition nextBest=new TerrainPosition();
		TerrainPosition toTraverse=new TerrainPosition();
		
		while (openList.Count>0) {
			
			nextBest=openList.Peek();
			
			// Adding the cell before expansion makes its index closedList.Count-1, which its
			// neighbours store as their parent.
			closedList.Add(openList.Peek());
			openList.Dequeue();
			
			
			for (int c_=0; c_<targetCell.Count;c_++) {
				// Follows parent indices back from the newest closed cell until reaching -1, so
				// closedFinishList runs from goal to start.
				if (targetCell[c_].Equals(nextBest)) {
					int i = closedList.Count-1;
					while (i != -1) {
						closedFinishList.Add(closedList[i]);
						i=closedList[i].parent;
					}
					return 3;
				}
			}
			
			profilerTime+=Time.deltaTime;
			
			// Builds the four neighbours: left, right, then y minus and plus one grid step. Each
			// is adjusted by the level terrain, which may change x, y or reader, before the yellow
			// test. parentCount grows by one per step and feeds the heuristic as the length
			// travelled.
			toTraverse.x=nextBest.x-physicsManager.pathfindingReduction;
			toTraverse.y=nextBest.y;
			toTraverse.reader=nextBest.reader;
			toTraverse.parent=closedList.Count-1;
			toTraverse.parentCount=nextBest.parentCount+1;
			toTraverse=CalculateProperTerrainPositions(toTraverse);
			InsertPositionToOpenList(toTraverse);
		
			toTraverse.x=nextBest.x+physicsManager.pathfindingReduction;
			toTraverse.y=nextBest.y;
			toTraverse.reader=nextBest.reader;
			toTraverse.parent=closedList.Count-1;
			toTraverse.parentCount=nextBest.parentCount+1;
			
			toTraverse=CalculateProperTerrainPositions(toTraverse);
			InsertPositionToOpenList(toTraverse);
			
			toTraverse.x=nextBest.x;
			toTraverse.y=nextBest.y-physicsManager.pathfindingReduction;
			toTraverse.reader=nextBest.reader;
			toTraverse.parent=closedList.Count-1;
			toTraverse.parentCount=nextBest.parentCount+1;
			
			toTraverse=CalculateProperTerrainPositions(toTraverse);
			InsertPositionToOpenList(toTraverse);
			
			toTraverse.x=nextBest.x;
			toTraverse.y=nextBest.y+physicsManager.pathfindingReduction;
			toTraverse.reader=nextBest.reader;
			toTraverse.parent=closedList.Count-1;
			toTraverse.parentCount=nextBest.parentCount+1;
			
			toTraverse=CalculateProperTerrainPositions(toTraverse);
			InsertPositionToOpenList(toTraverse);
			
			
			// The per-frame counter lives on physicsManager rather than here; reaching its maximum
			// pauses the search with the open list left intact.
			physicsManager.IncreaseYellowIterationsThisFrame();
			if (physicsManager.GetNumberOfYellowIterationsThisFrame()>=physicsManager.maxYellowIterationsPerFrame)	{
				return 1;
			}
			
			// Past maxIterations insertions the search gives up.
			if (actualIterations>maxIterations)	{
				actualIterations=0;
				return 2;
			}
		}
		
		if (debugging) Debug.Log("NO PATH FOUND :_____________");
		if (closedList.Count>0) {
			TerrainPosition anAux=new TerrainPosition();
			anAux=closedList[closedList.Count-1];
			for (int i = 0; i<closedList.Count;i++) {
				if (closedList[i].h<anAux.h) {
					anAux=closedList[i];
				}
			}
		}
		
		return 2; //cannot reach target cell.
		
	}
	
	/// <summary>
	/// Straight-line distance between the two cells, each converted by its own terrain's
	/// CalculateTerrainX and CalculateTerrainH, plus parentCount as the steps taken so far. This
	/// gives a cost of the form path length plus remaining distance. Example: dx 3, dy 4 and 2
	/// steps gives 7.
	/// </summary>
	float GetHeuristic(TerrainPosition fromPosition,TerrainPosition toPosition) {
		VD_Terrain terrain1=physicsManager.GetLevelTerrain(fromPosition.reader.GetTerrainId());
		VD_Terrain terrain2=physicsManager.GetLevelTerrain(toPosition.reader.GetTerrainId());
		
		float distx=Mathf.Abs(terrain1.CalculateTerrainX(fromPosition.x)-terrain2.CalculateTerrainX(toPosition.x));
		float disty=Mathf.Abs(terrain1.CalculateTerrainH(fromPosition.y)-terrain2.CalculateTerrainH(toPosition.y));

		float result=Mathf.Sqrt(distx*distx+disty*disty);
		result=result+fromPosition.parentCount;
		return result;
	}
	
}
