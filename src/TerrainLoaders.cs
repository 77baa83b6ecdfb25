/*
 * Converts a terrain image into run-length form and derives slope angles from it, one slice per
 * call. Each column and row becomes a TerrainLine of TerrainBits, which are runs of 'b' or 'w'
 * pixels with inclusive start and end indices. BackgroundLoad scans chargeBlockSize columns per
 * call and starts on rows only after every column is done. CalculateAngles does nothing until both
 * are loaded, then stores a ceiling and a surface angle on each 'b' run. FlushRead resets the
 * counters so a new image can be scanned into the same arrays.
 */
using UnityEngine;
using VD.System;

/// <summary>
/// One run of same-class pixels along a line; start and end are inclusive, and the two angles are
/// whole degrees set only on 'b' runs.
/// </summary>
public class TerrainBit {
	public char color;
	public short start;
	public short end;
	public short angleBottom;
	public short angleTop;
	
	public TerrainBit() {}
}
	
public class TerrainLine {
	public TerrainBit[] l;
	
	public TerrainLine() {}
}
	
public class TerrainInfo {


	/// <summary>
	/// How many columns or rows are scanned, or columns given angles, in each call.
	/// </summary>
	public int chargeBlockSize = 1;

	public TerrainLine[] columns;
	public TerrainLine[] rows;
	
	Color[] texturePixels;
	public TerrainTextureReader textureReader;
	
	public int numColumnCharged=0;
	public int numRowCharged=0;
	public int numAngleColumnCharged=0;
	
	bool rowLoaded = false;
	bool columnLoaded = false;
	bool hasCalculatedAngles=false;

	public TerrainInfo() {
		
	}

	/// <summary>
	/// The arrays must be at least as long as the reader's current width (columns) and height
	/// (rows), because the scans index them directly.
	/// </summary>
	public void Initialize(int maxTextureRows,int maxTextureColumns) {
		columns=new TerrainLine[maxTextureColumns];
		rows=new TerrainLine[maxTextureRows];
	}

	public void FlushRead() {
		numColumnCharged=0;
		numRowCharged=0;
		numAngleColumnCharged=0;
		rowLoaded = false;
		columnLoaded = false;
		hasCalculatedAngles=false;
	}

	public void BackgroundLoad() {

		loadColumns(textureReader.currentWidth, textureReader.currentHeight);

		if (columnLoaded) {
			loadRows (textureReader.currentWidth, textureReader.currentHeight);
		}
	}
	
	public void CalculateAngles(Vector2 terrainToPixelRatio) {
		if (IsLoaded()) {
			calculateAngles(chargeBlockSize, textureReader.currentWidth, textureReader.currentHeight,(int)(textureReader.physicsManager.widthUsedToCalculateAngle* terrainToPixelRatio.x), (int)(textureReader.physicsManager.maxAngleHeight* terrainToPixelRatio.y));
		}
	}
	
	public string GetReadingPercentage() {
		// Columns and rows each weigh half, and the result is truncated: 50 of 100 columns and no
		// rows gives 25 %. Angle progress is not counted.
		return ((((int)((0.5f*((float)numColumnCharged/(float)columns.Length)+0.5f*((float)numRowCharged/(float)rows.Length))*100)).ToString()+" %"));
	}
	
	public bool IsLoaded() {
		return rowLoaded && columnLoaded;
	}
	
	public bool HasCalculatedAngles() {
		return hasCalculatedAngles;
	}
	
	/// <summary>
	/// Reads each column in two passes: the first counts colour changes to size the array, the
	/// second fills in the runs. Example: a column of height 5 reading b,b,w,w,w gives a 'b' run
	/// from 0 to 1 and a 'w' run from 2 to 4.
	/// </summary>
	void loadColumns(int width, int height)
    {
			
			int count;
			int i;
			int i2 = chargeBlockSize;
			
			i = numColumnCharged;
			while (i<width
				&& i2>0)
			{
				int last = 0;
				int pieces = 1;
				char lastchar;
				char actualchar;
				
				lastchar = colorToBW(textureReader.GetTerrainColor(i,last));
				for (count=1;count<height;count++) {
					actualchar = colorToBW(textureReader.GetTerrainColor(i,count));
					if ( lastchar != actualchar) {
						pieces++;
					}
					lastchar = actualchar;
				}
				
				columns[i]=new TerrainLine();
				columns[i].l=new TerrainBit[pieces];
				
				int pixelSize = 1;
				int start = 0;
				int actualpiece = 0;

				
				last = 0;
				lastchar = colorToBW(textureReader.GetTerrainColor(i,last));
				for (count=1;count<height;count++) {
					actualchar = colorToBW(textureReader.GetTerrainColor(i,count));
					
					if (lastchar==actualchar) {
						pixelSize++;
					}
					else {
						
						columns[i].l[actualpiece]=new TerrainBit();
						columns[i].l[actualpiece].color = lastchar;
						columns[i].l[actualpiece].start=(short) start;
						columns[i].l[actualpiece].end=(short) (start+pixelSize-1);
						start=start+pixelSize;
						pixelSize=1;
						actualpiece++;
					}
					lastchar = actualchar;
				}
				
				// The last run is closed after the loop, since no colour change ends it.
				columns[i].l[actualpiece]=new TerrainBit();
				columns[i].l[actualpiece].color = lastchar;
				columns[i].l[actualpiece].start=(short) start;
				columns[i].l[actualpiece].end=(short) (start+pixelSize-1);
				start=start+pixelSize;
				pixelSize=1;

				numColumnCharged++;
				i++;
				i2--;
			}
			// The next call resumes from numColumnCharged; columns count as loaded only once every
			// column has been scanned.
			columnLoaded=(i>= width);
    }
	
	void loadRows(int width, int height)
    {
			int last=0;
			int count;
			int pieces;
			char lastchar;
			char actualchar;	
			int pixelSize;
			int start;

			int actualpiece;
			int i=numRowCharged;
			int i2=chargeBlockSize;
			
			i=numRowCharged;
			while (i<height
				&& i2>0)
			{
				pieces = 1;

				
				last = 0;
				// Same two-pass scheme as loadColumns, but walking x along row i.
				lastchar = colorToBW(textureReader.GetTerrainColor(last,i));
				for (count=1;count<width;count++) {
					actualchar = colorToBW(textureReader.GetTerrainColor(count,i));
					if ( lastchar != actualchar) {
						pieces++;
					}
					lastchar = actualchar;
				}
				
				rows[i]=new TerrainLine();
				rows[i].l=new TerrainBit[pieces];
				
				pixelSize = 1;
				start = 0;
				actualpiece = 0;

				last = 0;
				lastchar = colorToBW(textureReader.GetTerrainColor(last,i));
				for (count=1;count<width;count++) {
					actualchar = colorToBW(textureReader.GetTerrainColor(count,i));
					
					if (lastchar==actualchar) {
						pixelSize++;
					}
					else {
						
						rows[i].l[actualpiece]=new TerrainBit();
						rows[i].l[actualpiece].color = lastchar;
						rows[i].l[actualpiece].start=(short) start;
						rows[i].l[actualpiece].end=(short) (start+pixelSize-1);
						start=start+pixelSize;
						pixelSize=1;
						actualpiece++;
					}
					lastchar = actualchar;
				}
				
				rows[i].l[actualpiece]=new TerrainBit();
				rows[i].l[actualpiece].color = lastchar;
				rows[i].l[actualpiece].start=(short) start;
				rows[i].l[actualpiece].end=(short) (start+pixelSize-1);
				start=start+pixelSize;
				pixelSize=1;

				numRowCharged++;
				i++;
				i2--;
			}
			rowLoaded=(i>= height);
    }
	
	//number of total columns is (width) and a maximum of columns used per iteration (columnsUpdatedPerCall)
	void calculateAngles(int columnsUpdatedPerCall,int width, int height, int numColumnsUsedToCalculateAngle, int maxAnglePixelHeight)
	{
			//start with the min x
			int count;
			
			int columnsUpdated=0;
			count = numAngleColumnCharged;
			while (count<width
				&& columnsUpdated<columnsUpdatedPerCall)
			{
				
				// For each 'b' run, angleBottom is the ceiling slope at the pixel just before the
				// run starts, and angleTop is the surface slope at end-1. Both use a window of
				// columns centred on count, and the results are cast to short, dropping fractions.
				for (int i1=0;i1<columns[count].l.Length;i1++) {
					if (columns[count].l[i1].color == 'b') {
						columns[count].l[i1].angleBottom = (short) CalculateTerrainRoofAngle(count,columns[count].l[i1].start-1,width, height,numColumnsUsedToCalculateAngle,maxAnglePixelHeight);
						columns[count].l[i1].angleTop = (short) CalculateTerrainAngle(count,columns[count].l[i1].end-1,width,height,numColumnsUsedToCalculateAngle,maxAnglePixelHeight);
					}
				}	
				numAngleColumnCharged++;
				columnsUpdated++;
				count++;
			}
			if (!hasCalculatedAngles) {
				// Once set, this stays true until FlushRead.
				hasCalculatedAngles=(count>=width);
			}
	}

    //angle of the triangle when width is the vertical cathetus and height is the horizontal one
	protected float CalculateAngle (float triangleWidth, float triangleHeight)
	{
			// Returns degrees in the range -90 to 90. It takes the atan of the shorter leg over
			// the longer, subtracts that from 90 when the height leg is longer, converts radians
			// to degrees, and negates once for each negative argument. Example: width 4 and height
			// -2 gives -26.6; width 2 and height 4 gives 63.4.
			float angle;
			float longestCathetus;
			float smallestCathetus;
			
			float shortT = (Mathf.Abs(triangleHeight));
            float tallT = (Mathf.Abs(triangleWidth));

			if (shortT > tallT) {
				longestCathetus=shortT;
				smallestCathetus=tallT;
				angle = 90 - (Mathf.Rad2Deg*Mathf.Atan(smallestCathetus/longestCathetus));
			}
			else {
				smallestCathetus=shortT;
				longestCathetus=tallT;
				angle = (Mathf.Rad2Deg*Mathf.Atan(smallestCathetus/longestCathetus));
			}
				
			if (triangleHeight < 0) {
                angle = -angle;

			}
			
			if (triangleWidth < 0) {
                angle = -angle;
                
			}
			
			return angle;	
	}
	
	/// <summary>
	/// Clamps x to the image, finds the run holding y and returns the surface pixel. For a 'w' run
	/// that is the pixel just before it, and for a 'b' run it is the run's end. A 'w' run starting
	/// at 0 yields -1.
	/// </summary>
	protected int GetTerrainHeight(int x,int y,int width, int height)
    {
			if (x<0) {
				x=0;
			}
			
			if (x>width-1) {
				x=width-1;
			}
			
			int i=FindCurrentColumnsBlock(x,y,width,height); 
			int result;
			
			TerrainBit aux=columns[x].l[i];
		
			if (aux.color == 'w') {
				result = aux.start-1;
			} else {
				result = aux.end;
			}
			
			return result;
    }
	
	/// <summary>
	/// Counterpart of GetTerrainHeight for ceilings: for a 'w' run it returns the pixel just after
	/// the run, and for a 'b' run it returns the run's start.
	/// </summary>
	protected int GetRoofHeight(int x,int y, int width, int height)
		 {

			int result;
			if (x < 0) {
				x = 0;
			}
			if (x > width-1) {
				x = width-1;
			}

			int i=FindCurrentColumnsBlock(x,y,width,height);
		
			TerrainBit aux=columns[x].l[i];
				if (aux.color == 'w') {
					result = aux.end+1;
				}
				else {
					result = aux.start;
				}
				
			return result;
	}
	
	/// <summary>
	/// Clamps x and y, then finds the first run whose end is at or past y; since runs are ordered
	/// and cover the column, that run holds y. The loop increments i once more after the match,
	/// hence the i-1.
	/// </summary>
	int FindCurrentColumnsBlock(int x, int y, int width, int height)
	{
			int i;
			int correct;
			bool found=false;
			if (x< 0) {
				x = 0;
			}
			if (x > width-1) {
				x = width-1;
			}
			
			if (y < 0) {
				y = 0;
			}
			if (y > height-1) {
				y = height-1;
			}

			
			for (i=0;i<columns[x].l.Length && !found;i++) {
				correct = columns[x].l[i].end-y;
				if (correct>=0) {
					found=true;
				}
			}
			
			return i-1;
	}
	
	/// <summary>
	/// Samples roof heights across a window of numberOfColumnsUsed columns centred on x, clipped to
	/// the image, and sums the height changes between neighbours. Any single jump larger than
	/// maxBorderDifference returns ±90 at once. The angle takes numberOfColumnsUsed as width and
	/// the summed change as height. Example: a window of 4 at x 10 samples columns 8 to 11.
	/// </summary>
	protected float CalculateTerrainRoofAngle(int x,int y,int width, int height,int numberOfColumnsUsed, int maxBorderDifference)
	{
		

		float angle;
		int count;
		int ultimo;
		int prueba;
		int start_i = x-(numberOfColumnsUsed/2);
		int end_i = start_i+numberOfColumnsUsed;
		
		
		if (start_i < 0) {
			start_i = 0;
			}
		
		
		if (end_i > width-1) {
			end_i = width-1;
		}

			
		ultimo=GetRoofHeight(start_i,y,width, height);
		prueba=ultimo;
		ultimo=0;
		
		int shift=0;
		int prueba2=prueba;
		
		for (count=start_i+1; count<end_i;count++) {
			
			prueba2=GetRoofHeight(count,y,width, height);
			shift=prueba2-prueba;
			if (shift<-maxBorderDifference) {
				return -90;				
			}
					if (shift > maxBorderDifference) {
						return 90;
					}
			prueba=prueba2;
			ultimo=ultimo+shift;
		}
		
		
		angle=CalculateAngle(numberOfColumnsUsed,ultimo);
		return angle;				
	}
	
	/// <summary>
	/// Uses the same window as the roof version, but over surface heights. A jump past
	/// maxBorderDifference gives ±90 only when x is on the side the inline notes name, and 0
	/// otherwise.
	/// </summary>
	protected float CalculateTerrainAngle(int x,int y, int width, int height, int numberOfColumnsUsed, int maxBorderDifference)
	{
		int count;
		int start_i = x-(numberOfColumnsUsed/2);
		int end_i = start_i+numberOfColumnsUsed;
		
		float ultimo;
		int anterior;
		
		int prueba=0;
		float angle;
		
		
		if (start_i < 0) {
			start_i = 0;
			}
		
		
		if (end_i > width-1) {
			end_i = width-1;
		}

							
		anterior=GetTerrainHeight(start_i,y,width,height);
		ultimo=0;
		prueba=anterior;
		for (count=start_i+1; count<end_i;count++) {
			prueba=GetTerrainHeight(count,y,width,height);
			float shift=prueba-anterior;
			
			if (shift<-maxBorderDifference) {
				if (x > count) {
					//the cell we are checking is on the right of the border
					return -90;
				}
				else
				{
					//the cell we are checking is on the left of the border
					return 0;
				}				
			}
			if (shift > maxBorderDifference) {
				if (x < count) {
					//the cell we are checking is on the left of the border
					return 90;
				}
				else {
					//the cell we are checking is on the right of the border
					return 0;
				}
			}
			
			ultimo=ultimo+shift;
			anterior=prueba;
			
		}
		
		angle=CalculateAngle(numberOfColumnsUsed,ultimo);
		return angle;
	}
	
	/// <summary>
	/// Black and NonTraspasableNonPaintable count as 'b'; every other colour, yellow included,
	/// counts as 'w'.
	/// </summary>
	char colorToBW(TerrainColor c) {
		if (c == TerrainColor.Black) {
			return 'b';
		}
		if (c == TerrainColor.White) {
			return 'w';
		}
		if (c == TerrainColor.NonTraspasableNonPaintable) {
			return 'b';
		}
		return 'w';
	}
	/// <summary>
	/// Must be set before BackgroundLoad or CalculateAngles, since both read the image and its size
	/// through this reader.
	/// </summary>
	public void SetTextureReader(TerrainTextureReader textureReader) {
		this.textureReader = textureReader;
	}
}
