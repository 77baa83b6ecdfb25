/*
 * Holds one search cell: pixel coordinates, the reader of the terrain it lies on, a cost h, and
 * the index of its parent in the search's closed list. Ordering compares h only, so a priority
 * queue yields the lowest cost first, while equality compares x, y and terrain id.
 */
using UnityEngine;

public struct TerrainPosition : System.IComparable {
		
	public int x;
	public int y;
	public TerrainTextureReader reader;
	public float h;
	public int parent;
	public int parentCount;
	
	public TerrainPosition(int x,int y, TerrainTextureReader r, int p) {
		
		this.x = x;
		this.y= y;
		this.reader = r;
		this.h=0;
		this.parent = p;
		this.parentCount=0;
		
	}
	
	public void SetTerrainPositionParameters(int x,int y, TerrainTextureReader r, int p) {
		this.x = x;
		this.y= y;
		this.reader = r;
		this.h=0;
		this.parent = p;
		this.parentCount=0;
	}
	
	/// <summary>
	/// Lower h sorts first: with this h at 2 and the other at 5, the result is -1.
	/// </summary>
	public int CompareTo (object obj) {
        TerrainPosition item = (TerrainPosition) obj;
        if (item.h > h) return -1;
        else if (item.h == h) return 0;
        else return 1;
    }
	
	public override int GetHashCode ()
	{
		int hash = (x * 397) ^ y;
		if (reader != null) {
			hash = (hash * 397) ^ reader.GetTerrainId().GetHashCode();
		}
		return hash;
	}
	
	public override bool Equals (object obj)
	{
		if (!(obj is TerrainPosition)) {
			return false;
		}
		else {
			TerrainPosition terrainPosition=(TerrainPosition)obj;
			if (terrainPosition.reader==null) {
				return false;
			}
			if (this.reader==null) {
				return false;
			}
			if (terrainPosition.x==this.x && terrainPosition.y==this.y && terrainPosition.reader.GetTerrainId()==this.reader.GetTerrainId()) {
				return true;
			}
		}
		return false;
	}
	
}
