using UnityEngine;

/// <summary>
/// VD_Quad.
/// Axis-aligned rectangle given by its center, width and height, with y growing upwards.
/// The bounds are coordinates in the same space as the center (leftBound = center.x - width / 2,
/// topBound = center.y + height / 2): a quad built around a world position has world bounds, a quad
/// built around an offset (a physics object's quad) has bounds relative to its owner, and the
/// overloads that take positions add them to each quad before comparing.
/// The bounds are public fields that a caller may clip; SetQuadParameters rebuilds everything from a
/// center and a size.
/// </summary>
public struct VD_Quad
{
#region Properties
	// Quad with no size, used as "no quad" by the repainting calls.
	public static readonly VD_Quad NotInitialized = new VD_Quad();

	public Vector3 center;
	public float width;
	public float height;

	public float leftBound;
	public float rightBound;
	public float topBound;
	public float bottomBound;
#endregion

#region Initializers
	public VD_Quad(Vector3 center, float width, float height)
	{
		SetQuadParameters(center, width, height);
	}

	public void SetQuadParameters(Vector3 center, float width, float height)
	{
		this.center = center;
		this.width = width;
		this.height = height;

		leftBound = center.x - width * 0.5f;
		rightBound = center.x + width * 0.5f;
		bottomBound = center.y - height * 0.5f;
		topBound = center.y + height * 0.5f;
	}
#endregion

#region Getters
	public Vector3 topLeft
	{
		get { return new Vector3(leftBound, topBound, center.z); }
	}

	public Vector3 topRight
	{
		get { return new Vector3(rightBound, topBound, center.z); }
	}

	public Vector3 bottomLeft
	{
		get { return new Vector3(leftBound, bottomBound, center.z); }
	}

	public Vector3 bottomRight
	{
		get { return new Vector3(rightBound, bottomBound, center.z); }
	}

	public Vector3 GetCenterPosition()
	{
		return center;
	}
#endregion

#region Tests
	/// <summary>
	/// True when the point lies inside: left and bottom bounds included, right and top excluded, so
	/// that a point maps to exactly one quad of a row and to a valid pixel of a texture stretched on it.
	/// </summary>
	public bool IsPointInsideQuad(Vector2 point)
	{
		return point.x >= leftBound && point.x < rightBound && point.y >= bottomBound && point.y < topBound;
	}

	/// <summary>
	/// Same test; relativePosition gets the point's position inside the quad as a fraction of its
	/// size, measured from the bottom left corner: (0, 0) there, (0.5, 0.5) at the center, (1, 1) at
	/// the top right corner. It is set even when the point is outside (values below 0 or above 1).
	/// </summary>
	public bool IsPointInsideQuad(Vector2 point, ref Vector2 relativePosition)
	{
		relativePosition.x = (point.x - leftBound) / width;
		relativePosition.y = (point.y - bottomBound) / height;
		return IsPointInsideQuad(point);
	}

	/// <summary>
	/// True when both quads share some area; quads that only touch at an edge do not overlap.
	/// </summary>
	public bool Overlaps(VD_Quad other)
	{
		return Overlaps(other, 0.0f, 0.0f, Vector3.zero, Vector3.zero);
	}

	/// <summary>
	/// Overlap with this quad grown by marginX on its left and right and by marginY on its top and
	/// bottom: quads closer than the margins count as overlapping.
	/// </summary>
	public bool Overlaps(VD_Quad other, float marginX, float marginY)
	{
		return Overlaps(other, marginX, marginY, Vector3.zero, Vector3.zero);
	}

	/// <summary>
	/// Overlap of this quad moved by position and the other quad moved by otherPosition, with the
	/// margins above.
	/// </summary>
	public bool Overlaps(VD_Quad other, float marginX, float marginY, Vector3 position, Vector3 otherPosition)
	{
		return OverlapsX(other, marginX, marginY, position, otherPosition) && OverlapsY(other, marginX, marginY, position, otherPosition);
	}

	/// <summary>
	/// Overlap of the horizontal ranges only (marginY is not used).
	/// </summary>
	public bool OverlapsX(VD_Quad other, float marginX, float marginY, Vector3 position, Vector3 otherPosition)
	{
		return leftBound + position.x - marginX < other.rightBound + otherPosition.x
			&& rightBound + position.x + marginX > other.leftBound + otherPosition.x;
	}

	/// <summary>
	/// Overlap of the vertical ranges only (marginX is not used).
	/// </summary>
	public bool OverlapsY(VD_Quad other, float marginX, float marginY, Vector3 position, Vector3 otherPosition)
	{
		return bottomBound + position.y - marginY < other.topBound + otherPosition.y
			&& topBound + position.y + marginY > other.bottomBound + otherPosition.y;
	}

	/// <summary>
	/// True when this quad moved by position holds the other quad moved by otherPosition entirely
	/// (shared edges allowed).
	/// </summary>
	public bool CompleteOverlaps(VD_Quad other, Vector3 position, Vector3 otherPosition)
	{
		return leftBound + position.x <= other.leftBound + otherPosition.x
			&& rightBound + position.x >= other.rightBound + otherPosition.x
			&& bottomBound + position.y <= other.bottomBound + otherPosition.y
			&& topBound + position.y >= other.topBound + otherPosition.y;
	}
#endregion
}
