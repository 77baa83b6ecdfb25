/*
 * The line tests of the terrain collisions, next to CheckRoof: whether a run of pixels of one row
 * (FitsTerrainLine) or of one column is free of solid terrain, and the floor and wall sweeps that
 * the physics objects use. Solid pixels are the 'b' runs of terrainReader.terrainInfo (black and
 * magenta of the physics texture, painted over or not); a test that hits reports the colour of the
 * line it met: paint wins over bare terrain, the middle of the body over its ends. Pixel rows grow
 * upwards, as in CalculateTerrainH.
 */
using UnityEngine;

public partial class VD_Terrain {

		#region Pixel coordinates
		// Inverse of CalculateTerrainX: column of the world coordinate x (it may lie outside the texture).
		public int CalculatePixelX(float x) {
			return (int)Mathf.Floor((x - transform.position.x) * worldToTerrainPixelFactor.x) + GetWidthInPixels()/2;
		}

		// Inverse of CalculateTerrainH: row of the world coordinate y (it may lie outside the texture).
		public int CalculatePixelY(float y) {
			return (int)Mathf.Floor((y - transform.position.y) * worldToTerrainPixelFactor.y) + GetHeightInPixels()/2;
		}
		#endregion

		#region Lines
		/**
		 * Whether row y is free from startX (x0 clamped to the texture) to x1, going no further than
		 * startX + lineWidth. When it is not, the pixel that gives the colour of the collision is the
		 * painted one nearest to the middle of the line, or without paint the solid one nearest to it.
		 */
		private bool FitsTerrainLine(int startX, int y, int lineWidth, int x0, int x1, out TerrainColor colorCollision, out Vector2 colorCollisionPixel) {
			colorCollision = TerrainColor.White;
			colorCollisionPixel = Vector2.zero;

			int finalX = CorrectX(Mathf.Min(x1, startX + lineWidth));
			int centerX = (x0 + x1)/2;
			bool fits = true;
			bool paintedCollision = false;
			int x = startX;
			while (x <= finalX) {
				TerrainBit tb = terrainReader.terrainInfo.rows[y].l[FindCurrentRowsBlock(x, y)];
				if (tb.color == 'b') {
					for (int i = x; i <= tb.end && i <= finalX; i++) {
						TerrainColor color = terrainReader.GetTerrainColor(i, y);
						bool painted = color != TerrainColor.Black && color != TerrainColor.NonTraspasableNonPaintable;
						if (fits || (painted && !paintedCollision) || (painted == paintedCollision && Mathf.Abs(i - centerX) < Mathf.Abs((int)colorCollisionPixel.x - centerX))) {
							colorCollision = color;
							colorCollisionPixel = new Vector2(i, y);
							paintedCollision = painted;
							fits = false;
						}
					}
				}
				x = tb.end + 1;
			}
			return fits;
		}

		/**
		 * The same for column x between the rows y0 and y1 (y0 <= y1).
		 */
		private bool FitsTerrainColumn(int x, int y0, int y1, out TerrainColor colorCollision, out Vector2 colorCollisionPixel) {
			colorCollision = TerrainColor.White;
			colorCollisionPixel = Vector2.zero;

			if (y1 < 0 || y0 > GetHeightInPixels() - 1)
				return true;

			int y = CorrectY(y0);
			int finalY = CorrectY(y1);
			int centerY = (y0 + y1)/2;
			bool fits = true;
			bool paintedCollision = false;
			while (y <= finalY) {
				TerrainBit tb = terrainReader.terrainInfo.columns[x].l[FindCurrentColumnsBlock(x, y)];
				if (tb.color == 'b') {
					for (int i = y; i <= tb.end && i <= finalY; i++) {
						TerrainColor color = terrainReader.GetTerrainColor(x, i);
						bool painted = color != TerrainColor.Black && color != TerrainColor.NonTraspasableNonPaintable;
						if (fits || (painted && !paintedCollision) || (painted == paintedCollision && Mathf.Abs(i - centerY) < Mathf.Abs((int)colorCollisionPixel.y - centerY))) {
							colorCollision = color;
							colorCollisionPixel = new Vector2(x, i);
							paintedCollision = painted;
							fits = false;
						}
					}
				}
				y = tb.end + 1;
			}
			return fits;
		}
		#endregion

		#region Sweeps
		/**
		 * Floor of an object whose bottom line covers the columns x0..x1 and goes down from row y0
		 * to row y1 (y1 <= y0). The first row that is not free is the floor: pixelH is the row just
		 * above it and terrainH its world height (where the bottom of the object lands). When that row
		 * is solid too (the object walked into a slope) the object climbs up to maxClimbPixels rows
		 * more, and the colour is the one of the surface it ends on. The angle is the one of the
		 * surface at the pixel that gave the colour.
		 */
		public bool CheckFloor(int x0, int x1, int y0, int y1, int maxClimbPixels, out int floorTerrainAngle, out TerrainColor colorCollision, out float terrainH, out int pixelH, out Vector2 colorCollisionPixel) {
			colorCollision = TerrainColor.White;
			colorCollisionPixel = Vector2.zero;
			floorTerrainAngle = 0;
			terrainH = 0f;
			pixelH = y0;

			if (x1 < 0 || x0 > GetWidthInPixels() - 1)
				return false;

			int aux = x1 - x0;
			int startX = CorrectX(x0);
			bool checkFloor = false;
			for (int i = y0; i >= y1 && !checkFloor; i--) {
				if (0 <= i && i < terrainReader.currentHeight) {
					checkFloor = !FitsTerrainLine(startX, i, aux, x0, x1, out colorCollision, out colorCollisionPixel);
					pixelH = i + 1;
				}
			}

			if (!checkFloor)
				return false;

			TerrainColor climbColor;
			Vector2 climbPixel;
			int maxPixelH = pixelH + maxClimbPixels;
			while (pixelH < maxPixelH && pixelH < terrainReader.currentHeight && !FitsTerrainLine(startX, pixelH, aux, x0, x1, out climbColor, out climbPixel)) {
				colorCollision = climbColor;
				colorCollisionPixel = climbPixel;
				pixelH++;
			}

			floorTerrainAngle = GetTerrainAngleTop((int)colorCollisionPixel.x, pixelH);
			terrainH = CalculateTerrainH(pixelH);
			return true;
		}

		/**
		 * Wall on the left of an object whose left column goes from x0 down to x1 (x1 <= x0), tested
		 * between the rows y0 and y1. pixelX is the first free column right of the wall and terrainX
		 * its world x (where the left side of the object stops).
		 */
		public bool CheckLeft(int x0, int x1, int y0, int y1, out TerrainColor colorCollision, out float terrainX, out int pixelX, out Vector2 colorCollisionPixel) {
			colorCollision = TerrainColor.White;
			colorCollisionPixel = Vector2.zero;
			terrainX = 0f;
			pixelX = x0;

			for (int i = x0; i >= x1; i--) {
				if (0 <= i && i < terrainReader.currentWidth && !FitsTerrainColumn(i, y0, y1, out colorCollision, out colorCollisionPixel)) {
					pixelX = i + 1;
					terrainX = CalculateTerrainX(pixelX);
					return true;
				}
			}
			return false;
		}

		/**
		 * Wall on the right of an object whose right column goes from x0 up to x1 (x1 >= x0), tested
		 * between the rows y0 and y1. pixelX is the first column of the wall and terrainX its world x
		 * (where the right side of the object stops).
		 */
		public bool CheckRight(int x0, int x1, int y0, int y1, out TerrainColor colorCollision, out float terrainX, out int pixelX, out Vector2 colorCollisionPixel) {
			colorCollision = TerrainColor.White;
			colorCollisionPixel = Vector2.zero;
			terrainX = 0f;
			pixelX = x0;

			for (int i = x0; i <= x1; i++) {
				if (0 <= i && i < terrainReader.currentWidth && !FitsTerrainColumn(i, y0, y1, out colorCollision, out colorCollisionPixel)) {
					pixelX = i;
					terrainX = CalculateTerrainX(pixelX);
					return true;
				}
			}
			return false;
		}
		#endregion
}
