using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level's auto paints: paint that the level itself puts on the terrain and keeps there. An
/// auto paint is a GameObject with a VD_TerrainPainter whose autoPaint is set: its position and
/// localScale (x, y) give the quad painted with autoPaintColor, and permanentAutoPaint keeps its
/// paint when a checkpoint deletes the paintings.
///
/// An auto paint is painted (brush dabs over its quad, with its own painter) on each terrain the
/// first time that terrain repaints its physics, and afterwards only its colours are written back
/// into the physics whenever the terrain repaints (RepaintAutoPaintsOfTerrain). Colours cannot be
/// painted over it: the stroke is refused, the auto paint flashes and the brush particles take its
/// colour. Erasing over it marks it, and marked auto paints are repainted, at most
/// brushManager.maxNumRepaintsAutopaintPerFrame a frame. After a level reset all are marked, so they
/// come back on the read terrains in the following frames.
/// </summary>
public class VD_LogicAutoPaintManager
{
	#region Private variables
	VD_BrushManager brushManager;
	VD_GameCamera gameCamera;
	VD_GameWorldManager gameWorldManager;
	VD_ScreenManager screenManager;
	VD_PhysicsManager physicsManager;

	//the auto paints and, by list position, their quads, whether they must be repainted and the
	//terrains they have been painted on since their paint was last deleted
	List<VD_TerrainPainter> autoPaints;
	List<VD_Quad> autoPaintQuads;
	List<bool> markedAutoPaints;
	List<List<VD_Terrain>> paintedTerrains;

	int numRepaintsThisFrame;
	bool isPerformingCheckPointEffect;
	int autoPaintBeingPainted = -1;
	#endregion

	#region Initialization
	public void Initialize(VD_BrushManager brushManager, VD_GameCamera gameCamera, VD_GameWorldManager gameWorldManager, VD_ScreenManager screenManager)
	{
		this.brushManager = brushManager;
		this.gameCamera = gameCamera;
		this.gameWorldManager = gameWorldManager;
		this.screenManager = screenManager;

		autoPaints = new List<VD_TerrainPainter>();
		autoPaintQuads = new List<VD_Quad>();
		markedAutoPaints = new List<bool>();
		paintedTerrains = new List<List<VD_Terrain>>();
	}

	public void InitializeLevel()
	{
		physicsManager = VD_PhysicsManager.Instance;

		autoPaints.Clear();
		autoPaintQuads.Clear();
		markedAutoPaints.Clear();
		paintedTerrains.Clear();

		Object[] painters = Object.FindObjectsOfType(typeof(VD_TerrainPainter));
		foreach(Object painterObject in painters)
		{
			VD_TerrainPainter painter = (VD_TerrainPainter)painterObject;
			if(painter.autoPaint)
			{
				painter.InitializeTerrainPainter(brushManager, null, physicsManager, brushManager.removingSpeed, brushManager.removingDistance, painter.permanentAutoPaint, 0f);

				autoPaints.Add(painter);
				autoPaintQuads.Add(new VD_Quad(painter.transform.position, painter.transform.localScale.x, painter.transform.localScale.y));
				markedAutoPaints.Add(true);
				paintedTerrains.Add(new List<VD_Terrain>());
			}
		}

		numRepaintsThisFrame = 0;
		isPerformingCheckPointEffect = false;
	}

	public void Reset()
	{
		for(int i = 0; i < autoPaints.Count; i++)
		{
			autoPaints[i].DeletePaintings();
			autoPaints[i].SetFlashing(false);
			markedAutoPaints[i] = true;
			paintedTerrains[i].Clear();
		}

		numRepaintsThisFrame = 0;
		isPerformingCheckPointEffect = false;
	}
	#endregion

	#region Painting
	/// <summary>
	/// Says whether a paint quad of paintingColor can be painted: not over an auto paint, which then
	/// flashes and gives its colour to spritePaintingColor. The eraser can, and marks the auto paints
	/// it goes over.
	/// </summary>
	public bool CheckAutoPaints(TerrainColor paintingColor, VD_Quad paintQuad, ref TerrainColor spritePaintingColor)
	{
		bool canBePainted = true;

		for(int i = 0; i < autoPaints.Count; i++)
		{
			if(!autoPaints[i].IsEmpty() && autoPaintQuads[i].Overlaps(paintQuad))
			{
				autoPaints[i].SetFlashing(true);

				if(paintingColor == TerrainColor.Black)
				{
					markedAutoPaints[i] = true;
				}
				else
				{
					canBePainted = false;
					spritePaintingColor = autoPaints[i].autoPaintColor;
				}
			}
		}

		return canBePainted;
	}

	/// <summary>
	/// Repaints on the terrain the marked auto paints that overlap totalRemovedPaintQuad
	/// (VD_Quad.NotInitialized: the whole terrain), within the repaints left this frame.
	/// </summary>
	public void RepaintMarkedAutoPaints(VD_Terrain terrain, ref VD_Quad totalRemovedPaintQuad)
	{
		
		for(int i = 0; i < autoPaints.Count && numRepaintsThisFrame < brushManager.maxNumRepaintsAutopaintPerFrame; i++)
		{
			if(markedAutoPaints[i] && IsAutoPaintOnTerrain(i, terrain, totalRemovedPaintQuad))
			{
				markedAutoPaints[i] = false;
				numRepaintsThisFrame++;
				RepaintAutoPaint(i, terrain, totalRemovedPaintQuad);
			}
		}
	}

	/// <summary>
	/// Repaints on the terrain every auto paint that overlaps totalRemovedPaintQuad
	/// (VD_Quad.NotInitialized: the whole terrain): the terrain has just rebuilt its physics there.
	/// </summary>
	public void RepaintAutoPaintsOfTerrain(VD_Terrain terrain, ref VD_Quad totalRemovedPaintQuad)
	{
		
		for(int i = 0; i < autoPaints.Count; i++)
		{
			if(IsAutoPaintOnTerrain(i, terrain, totalRemovedPaintQuad))
			{
				RepaintAutoPaint(i, terrain, totalRemovedPaintQuad);
			}
		}
	}

	/// <summary>
	/// Starts a frame: the repaint budget is full again, and the marked auto paints are repainted on
	/// the read terrains with it.
	/// </summary>
	public void ResetNumRepaintsThisFrame()
	{
		numRepaintsThisFrame = 0;

		for(int i = 0; i < autoPaints.Count && numRepaintsThisFrame < brushManager.maxNumRepaintsAutopaintPerFrame; i++)
		{
			if(markedAutoPaints[i])
			{
				markedAutoPaints[i] = false;
				numRepaintsThisFrame++;
				
				for(int j = 0; j < physicsManager.levelTerrains.Count; j++)
				{
					VD_Terrain terrain = physicsManager.levelTerrains[j];
					if(terrain.IsReaded() && IsAutoPaintOnTerrain(i, terrain, VD_Quad.NotInitialized))
					{
						RepaintAutoPaint(i, terrain, VD_Quad.NotInitialized);
					}
				}
			}
		}
	}

	//the auto paint's own paint is on the terrain: its colours go back into the physics; else it is
	//painted there
	void RepaintAutoPaint(int autoPaint, VD_Terrain terrain, VD_Quad onlyRepaintQuad)
	{
		VD_TerrainPainter painter = autoPaints[autoPaint];

		//the terrain repaints while this auto paint is being painted (PaintAutoPaint): nothing to add
		if(autoPaint == autoPaintBeingPainted)
		{
			return;
		}

		if(painter.IsEmpty())
		{
			paintedTerrains[autoPaint].Clear();
		}

		if(paintedTerrains[autoPaint].Contains(terrain))
		{
			painter.RepaintPaintings(terrain.worldToTerrainPixelFactor, terrain.terrainPixelToWorldFactor, terrain.quad, ref terrain.terrainReader, ref onlyRepaintQuad);
		}
		else
		{
			paintedTerrains[autoPaint].Add(terrain);
			autoPaintBeingPainted = autoPaint;
			PaintAutoPaint(autoPaint, terrain);
			autoPaintBeingPainted = -1;
		}
	}

	//brush dabs, half a brush apart, from one side of the quad to the other, on the terrain part
	void PaintAutoPaint(int autoPaint, VD_Terrain terrain)
	{
		VD_Quad quad = autoPaintQuads[autoPaint];
		
		//VD_Terrain.PaintBrush draws nothing where the physics has the colour already, as the deleted
		//paint of this auto paint left it: a read terrain first rebuilds its physics under the quad
		//(a terrain being read has only its texture yet)
		if(terrain.IsReaded())
		{
			terrain.RepaintAll(false, true, quad);
		}
		
		float step = brushManager.brushWidth * brushManager.GetSelectedBrushSeparationFactor();
		float startX = Mathf.Min(quad.leftBound + brushManager.brushWidth * 0.5f, quad.center.x);
		float endX = Mathf.Max(quad.rightBound - brushManager.brushWidth * 0.5f, quad.center.x);
		float startY = Mathf.Min(quad.bottomBound + brushManager.brushHeight * 0.5f, quad.center.y);
		float endY = Mathf.Max(quad.topBound - brushManager.brushHeight * 0.5f, quad.center.y);
		int stepsX = Mathf.CeilToInt((endX - startX) / step);
		int stepsY = Mathf.CeilToInt((endY - startY) / step);

		for(int j = 0; j <= stepsY; j++)
		{
			for(int i = 0; i <= stepsX; i++)
			{
				Vector3 point = new Vector3(startX + (endX - startX) * i / Mathf.Max(stepsX, 1), startY + (endY - startY) * j / Mathf.Max(stepsY, 1), 0f);
				if(terrain.quad.IsPointInsideQuad(point))
				{
					physicsManager.PaintPoint(point, autoPaints[autoPaint].autoPaintColor, false, autoPaints[autoPaint], true, true);
				}
			}
		}
	}

	//auto paints of an unloaded level are destroyed
	bool IsAutoPaintOnTerrain(int autoPaint, VD_Terrain terrain, VD_Quad onlyQuad)
	{
		return autoPaints[autoPaint] != null
			&& autoPaintQuads[autoPaint].Overlaps(terrain.quad)
			&& (onlyQuad.Equals(VD_Quad.NotInitialized) || autoPaintQuads[autoPaint].Overlaps(onlyQuad));
	}

	public bool HasPermanentAutoPaints(VD_Terrain terrain)
	{
		for(int i = 0; i < autoPaints.Count; i++)
		{
			if(autoPaints[i].permanentAutoPaint && autoPaintQuads[i].Overlaps(terrain.quad))
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region Flashing
	public void SetAllAutoPaintsFlashing(bool flashing)
	{
		for(int i = 0; i < autoPaints.Count; i++)
		{
			autoPaints[i].SetFlashing(flashing && IsAutoPaintVisible(i));
		}
	}

	//in the current screen, or near the camera when it flies through the void
	bool IsAutoPaintVisible(int autoPaint)
	{
		if(gameWorldManager.GetCameraMode() == CameraMode.CameraVoid)
		{
			Vector2 toCamera = new Vector2(gameCamera.transform.position.x - autoPaintQuads[autoPaint].center.x, gameCamera.transform.position.y - autoPaintQuads[autoPaint].center.y);
			return toCamera.magnitude < brushManager.flashAutoPaintOnVoidDistance;
		}

		return screenManager.GetCurrentScreen().quadWithAddedSides.Overlaps(autoPaintQuads[autoPaint]);
	}
	#endregion

	#region Checkpoint effect
	//while a checkpoint removes the paintings the visible auto paints flash; the checkpoint then
	//repaints them (VD_PhysicsManager.RepaintAllAutoPaints)
	public void StartCheckPointEffect()
	{
		isPerformingCheckPointEffect = true;
		SetAllAutoPaintsFlashing(true);
	}

	public void UpdateCheckPointEffect()
	{
		if(isPerformingCheckPointEffect)
		{
			SetAllAutoPaintsFlashing(true);
		}
	}

	public void EndCheckPointEffect()
	{
		isPerformingCheckPointEffect = false;
		SetAllAutoPaintsFlashing(false);
	}
	#endregion
}
