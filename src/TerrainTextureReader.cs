/*
 * Converts a terrain's physics texture into a grid of one-character cell codes, each holding a
 * terrain color in the tens digit and a border kind in the units digit, and then keeps that grid
 * for queries and painting. Loading is a state machine that moves one step per ReadNextBlock call:
 * rows are read in bands of blockSize, then a second row pass marks borders, then TerrainInfo
 * builds physics and angles, the physics manager prepares its paintings matrix, and the grid is
 * copied to a snapshot. Initialize must run before SetCurrentTerrain. The snapshot lets
 * RemovePhysicsColors and RestoreTerrainColor undo painted cells.
 */
using UnityEngine;

public class TerrainTextureReader
{

    /// <summary>
    /// Created in Initialize and given a back-reference to this reader; it does the physics
    /// generation and angle stages.
    /// </summary>
    public TerrainInfo terrainInfo;
    public VD_PhysicsManager physicsManager;


    //These two consume much memory

    protected char[] terrainChared;
    /// <summary>
    /// Both hold one code per cell in row-major order (index x + y * currentWidth) and are sized
    /// maxTerrainTextureSize squared, so only the first currentWidth × currentHeight entries belong
    /// to the current terrain. terrainChared is the working grid that painting changes;
    /// terrainCharedOriginal is the snapshot taken at the end of loading.
    /// </summary>
    protected char[] terrainCharedOriginal;

    public int currentWidth;
    public int currentHeight;
    /// <summary>
    /// -1 means no terrain is assigned; SetEmpty restores it.
    /// </summary>
    int currentTerrainId = -1;

    /// <summary>
    /// Number of texture rows handled per ReadNextBlock call in the reading and border stages;
    /// copied from the physics manager in Initialize.
    /// </summary>
    int blockSize = 1;

    private TerrainReaderState state = TerrainReaderState.Empty;
    /// <summary>
    /// Next row to process; shared by the texture-reading and border stages, reset to 0 between
    /// them, and also used for the progress percentage.
    /// </summary>
    int whereImY;

    public Texture2D currentTerrainTexture;

    /// <summary>
    /// Completion flags for the three row-based stages, cleared by FlushRead and checked by
    /// ReadNextBlock to move to the next state.
    /// </summary>
    bool hasFinishedReadingTexture = false;
    bool hasFinishedCalculatingBorders = false;
    bool hasFinishedCalculatingTerrainEnds = false;


    /// <summary>
    /// physicsManager must be set before InitializeMats, which reads its maxTerrainTextureSize to
    /// size the buffers. SetEmpty runs before FlushRead so that FlushRead keeps the state Empty
    /// instead of starting a read.
    /// </summary>
    public void Initialize(VD_PhysicsManager pm)
    {
        physicsManager = pm;
        InitializeMats();

        terrainInfo = new TerrainInfo();
        terrainInfo.textureReader = this;
        terrainInfo.Initialize(physicsManager.maxTerrainTextureSize, physicsManager.maxTerrainTextureSize);

        this.blockSize = physicsManager.blockSize;
        terrainInfo.chargeBlockSize = physicsManager.blockSize;

        SetEmpty();
        FlushRead();

    }

    /// <summary>
    /// Clamps both ends of an inclusive rectangle into [0, width-1] and [0, height-1]; with width
    /// 100, minX -5 becomes 0 and maxX 250 becomes 99. Min and max are not swapped, so a reversed
    /// range stays empty for the caller's loops.
    /// </summary>
    protected void CheckMinAndMax(ref int minX, ref int maxX, ref int minY, ref int maxY)
    {
        if (minX < 0) minX = 0;
        if (minY < 0) minY = 0;
        if (minX > currentWidth-1) minX = (currentWidth - 1);
        if (minY > currentHeight-1) minY = (currentHeight - 1);

        if (maxX < 0) maxX = 0;
        if (maxY < 0) maxY = 0;
        if (maxX > currentWidth-1) maxX = (currentWidth - 1);
        if (maxY > currentHeight-1) maxY = (currentHeight - 1);
    }

    /// <summary>
    /// Cell codes are color * 10 + border, so the units digit selects the border kind; digits 8 and
    /// 9 fall back to NoBorder. Example: code 37 gives 7, TerrainEndBorder.
    /// </summary>
    public static TerrainBorder CharToTerrainBorder(char c)
    {
        switch (c % 10)
        {
            case 0: return TerrainBorder.Border;
            case 1: return TerrainBorder.NoBorder;
            case 2: return TerrainBorder.NoPhysicsEffectBorder;
            case 3: return TerrainBorder.NoPhysicsEffectNoBorder;
            case 4: return TerrainBorder.NoPhysicsEffectTerrainEnd;
            case 5: return TerrainBorder.NoPhysicsEffectTerrainEndBorder;
            case 6: return TerrainBorder.TerrainEnd;
            case 7: return TerrainBorder.TerrainEndBorder;
            default: return TerrainBorder.NoBorder;
        }
    }

    /// <summary>
    /// Inverse of the two decoders: Red (30) with TerrainEndBorder (7) gives code 37. Unlisted enum
    /// values map to White and NoBorder, matching the decoders' defaults.
    /// </summary>
    public static char TerrainColorToChar(TerrainColor terrainColor, TerrainBorder terrainBorder)
    {
        int columnModifier ;
        switch (terrainColor)
        {
            case TerrainColor.White: columnModifier = 0; break;
            case TerrainColor.Black: columnModifier = 10; break;
            case TerrainColor.Blue: columnModifier = 20; break;
            case TerrainColor.Red: columnModifier = 30; break;
            case TerrainColor.Yellow: columnModifier = 40; break;
            case TerrainColor.Green: columnModifier = 50; break;
            case TerrainColor.Brown: columnModifier = 60; break;
            case TerrainColor.NonTraspasableNonPaintable: columnModifier = 70; break;
            case TerrainColor.Object: columnModifier = 80; break;
            default: columnModifier = 0; break;
        }
        int borderModifier;
        switch (terrainBorder)
        {
            case TerrainBorder.Border: borderModifier = 0; break;
            case TerrainBorder.NoBorder: borderModifier = 1; break;
            case TerrainBorder.NoPhysicsEffectBorder: borderModifier = 2; break;
            case TerrainBorder.NoPhysicsEffectNoBorder: borderModifier = 3; break;
            case TerrainBorder.NoPhysicsEffectTerrainEnd: borderModifier = 4; break;
            case TerrainBorder.NoPhysicsEffectTerrainEndBorder: borderModifier = 5; break;
            case TerrainBorder.TerrainEnd: borderModifier = 6; break;
            case TerrainBorder.TerrainEndBorder: borderModifier = 7; break;
            default: borderModifier = 1; break;
        }
        return (char)(columnModifier + borderModifier);
    }

    /// <summary>
    /// The tens digit selects the color: 37 / 10 = 3 gives Red; codes 90 and above fall back to
    /// White.
    /// </summary>
    public static TerrainColor CharToTerrainColor(char c)
    {
        switch (c / 10)
        {
            case 0: return TerrainColor.White;
            case 1: return TerrainColor.Black;
            case 2: return TerrainColor.Blue;
            case 3: return TerrainColor.Red;
            case 4: return TerrainColor.Yellow;
            case 5: return TerrainColor.Green;
            case 6: return TerrainColor.Brown;
            case 7: return TerrainColor.NonTraspasableNonPaintable;
            case 8: return TerrainColor.Object;
            default: return TerrainColor.White;
        }
    }

    /// <summary>
    /// True for any cell that is neither NonTraspasableNonPaintable nor plain White; a White cell
    /// qualifies only with one of the NoPhysicsEffect border kinds, which is how cyan texture
    /// pixels are encoded.
    /// </summary>
    public static bool IsGraphicsPaintable(TerrainColor c, TerrainBorder b)
    {
        return c != TerrainColor.NonTraspasableNonPaintable &&
            (c != TerrainColor.White || b == TerrainBorder.NoPhysicsEffectBorder || b == TerrainBorder.NoPhysicsEffectNoBorder || b == TerrainBorder.NoPhysicsEffectTerrainEnd || b == TerrainBorder.NoPhysicsEffectTerrainEndBorder); ;
    }

    /// <summary>
    /// Same rule as IsGraphicsPaintable: code 1 (White, NoBorder) and code 71 are refused, while
    /// code 3 (White, NoPhysicsEffectNoBorder) and code 20 (Blue, Border) are accepted.
    /// </summary>
    public static bool IsPhysicsPaintable(TerrainColor c, TerrainBorder b)
    {
        return c != TerrainColor.NonTraspasableNonPaintable &&
            (c != TerrainColor.White || b == TerrainBorder.NoPhysicsEffectBorder || b == TerrainBorder.NoPhysicsEffectNoBorder || b == TerrainBorder.NoPhysicsEffectTerrainEndBorder || b == TerrainBorder.NoPhysicsEffectTerrainEnd);
    }

    public static bool IsPhysicsPaintable(char c)
    {
        return IsPhysicsPaintable(CharToTerrainColor(c), CharToTerrainBorder(c));
    }

    /// <summary>
    /// Uses the same row-major index as the other cell accessors; callers must pass in-range
    /// coordinates, as no clamping is done.
    /// </summary>
    public bool IsPhysicsPaintable(int x, int y)
    {
        return IsPhysicsPaintable(terrainChared[x + (y * currentWidth)]);
    }

    /// <summary>
    /// Only units digits 1 and 3 (the two no-border kinds) give false; digits 8 and 9 decode as
    /// NoBorder and so also give false.
    /// </summary>
    public static bool IsBorderOrTerrainEnd(TerrainBorder b)
    {
        return b != TerrainBorder.NoBorder && b != TerrainBorder.NoPhysicsEffectNoBorder;
    }

    public static bool IsBorderOrTerrainEnd(char c)
    {
        return IsBorderOrTerrainEnd(CharToTerrainBorder(c));
    }

    public static bool IsTerrainEnd(char c)
    {
        return IsTerrainEnd(CharToTerrainBorder(c));
    }

    /// <summary>
    /// Any of the four terrain-end kinds, units digits 4 through 7, with or without physics effect.
    /// </summary>
    public static bool IsTerrainEnd(TerrainBorder b)
    {
        return b == TerrainBorder.TerrainEnd || b == TerrainBorder.TerrainEndBorder ||
            b == TerrainBorder.NoPhysicsEffectTerrainEnd || b == TerrainBorder.NoPhysicsEffectTerrainEndBorder;
    }

    /// <summary>
    /// Switches the reader to a new terrain and restarts loading from row 0; the state is set to
    /// ReadingTexture before FlushRead so that FlushRead keeps it. The texture's width × height
    /// must not exceed the buffer length, maxTerrainTextureSize squared, since every index is x + y
    /// * width.
    /// </summary>
    public void SetCurrentTerrain(VD_Terrain terrain)
    {
        currentTerrainTexture = terrain.GetPhysicsTexture();
        currentTerrainId = terrain.id;
        state = TerrainReaderState.ReadingTexture;
        currentWidth = currentTerrainTexture.width;
        currentHeight = currentTerrainTexture.height;
        FlushRead();
    }

    public int RemovePhysicsColors(int minX, int maxX, int minY, int maxY)
    {
        // The color argument has no effect here because removeOnlyOneColor is false, so every
        // changed cell is restored.
        return RemovePhysicsColors(minX, maxX, minY, maxY, false, TerrainColor.Black);
    }

    /// <summary>
    /// Restores to the snapshot every cell in the clamped inclusive rectangle whose code differs
    /// from it, and returns how many cells were restored. With removeOnlyOneColor set, only cells
    /// whose current color equals colorToRemove are restored: with Blue, a cell now 21 over an
    /// original 1 is restored, and a cell now 31 is left. The snapshot is filled only in the
    /// CopyOriginalTerrain stage, so this is meaningful once loading has completed.
    /// </summary>
    public int RemovePhysicsColors(int minX, int maxX, int minY, int maxY, bool removeOnlyOneColor, TerrainColor colorToRemove)
    {
        CheckMinAndMax(ref minX, ref maxX, ref minY, ref maxY);
        int finalX;
        int finalY;
        int arrayIndex;
        TerrainColor terrainColor;
        TerrainBorder terrainBorder;
        char charedPoint;
        char originalCharedPoint;
        int numPixelsSet = 0;

        for (finalX = minX; finalX <= maxX; finalX++)
        {
            for (finalY = minY; finalY <= maxY; finalY++)
            {
                arrayIndex = finalX + (finalY * currentWidth);
                charedPoint = this.terrainChared[arrayIndex];
                originalCharedPoint = this.terrainCharedOriginal[arrayIndex];
                if (charedPoint != originalCharedPoint && (!removeOnlyOneColor || CharToTerrainColor(charedPoint) == colorToRemove))
                {
                    numPixelsSet++;
                    this.terrainChared[arrayIndex] = originalCharedPoint;
                }
            }
        }
        return numPixelsSet;
    }

    public void RestoreTerrainColor()
    {
        // Guarded by the OK state because the snapshot is written only in the final loading step;
        // copies the full buffers, including entries beyond the current terrain's size.
        if (IsReaded())
        {
            TerrainColor terrainColor;
            TerrainBorder terrainBorder;
            char charedPoint;
            for (int i = 0; i < terrainChared.Length; i++)
            {
                terrainChared[i] = terrainCharedOriginal[i];
            }
        }
    }

    /// <summary>
    /// Resets progress for the next load without touching the grid contents. It keeps Empty if the
    /// reader is already empty, otherwise restarts at ReadingTexture from row 0; it also clears the
    /// stage flags and resets TerrainInfo's own progress.
    /// </summary>
    private void FlushRead()
    {
        if (IsEmpty())
            state = TerrainReaderState.Empty;
        else state = TerrainReaderState.ReadingTexture;
        this.whereImY = 0;

        hasFinishedReadingTexture = false;
        hasFinishedCalculatingBorders = false;
        hasFinishedCalculatingTerrainEnds = false;

        terrainInfo.FlushRead();
    }

    private void InitializeMats()
    {
        this.currentWidth = 0;
        this.currentHeight = 0;

        // Allocated once at the maximum size so that terrains of different sizes reuse the same
        // buffers.
        this.terrainChared = new char[physicsManager.maxTerrainTextureSize * physicsManager.maxTerrainTextureSize];
        this.terrainCharedOriginal = new char[physicsManager.maxTerrainTextureSize * physicsManager.maxTerrainTextureSize];
    }

    public TerrainColor GetTerrainColor(int x, int y)
    {
        return CharToTerrainColor(terrainChared[x + (y * currentWidth)]);
    }

    public TerrainColor GetTerrainColorAndBorder(int x, int y,out TerrainBorder terrainBorder)
    {
        char charedColor = terrainChared[x + (y * currentWidth)];
        terrainBorder = CharToTerrainBorder(charedColor);
        return CharToTerrainColor(charedColor);
    }

    /// <summary>
    /// Replaces the tens digit and keeps the border digit: cell 30 (Red, Border) set to Green
    /// becomes 50. No paintability check is done; SetTerrainColorIfPhysicsPaintable adds one.
    /// </summary>
    public void SetTerrainColor(int x, int y, TerrainColor terrainColor)
    {
        terrainChared[x + (y * currentWidth)] = TerrainColorToChar(terrainColor, CharToTerrainBorder(terrainChared[x + (y * currentWidth)]));
    }

    /// <summary>
    /// Returns the raw code, color * 10 + border.
    /// </summary>
    public char GetTerrainSettings(int x, int y)
    {
        return terrainChared[x + (y * currentWidth)];
    }


    /// <summary>
    /// Row stages report whereImY / currentHeight, so row 256 of 1024 gives 25 %. The angle stage
    /// reports columns done over currentWidth, and physics generation defers to TerrainInfo. Idle
    /// and single-step stages return an empty string.
    /// </summary>
    public string GetReadingPercentage()
    {
        int percentage;
        switch (state)
        {
            case TerrainReaderState.Empty:
                return string.Empty;
            case TerrainReaderState.OK:
                return string.Empty;
            case TerrainReaderState.ReadingTexture:
                percentage = (int)(((float)whereImY / (float)currentHeight) * 100f);
                return percentage.ToString() + " %";
            case TerrainReaderState.CalculatingBorders:
                percentage = (int)(((float)whereImY / (float)currentHeight) * 100f);
                return percentage.ToString() + " %";
            case TerrainReaderState.CalculatingTerrainEnds:
                percentage = (int)(((float)whereImY / (float)currentHeight) * 100f);
                return percentage.ToString() + " %";
            case TerrainReaderState.CalculatingAngles:
                percentage = (int)(((float)terrainInfo.numAngleColumnCharged / (float)currentWidth) * 100f);
                return percentage.ToString() + " %";
            case TerrainReaderState.GeneratePhysics:
                return terrainInfo.GetReadingPercentage();
            case TerrainReaderState.Repainting:
                return string.Empty;
            case TerrainReaderState.CopyOriginalTerrain:
                return string.Empty;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Runs every remaining stage synchronously until the state is OK; returns at once when no
    /// terrain is assigned.
    /// </summary>
    public void ForceLoadEntireTerrain()
    {
        if (!IsEmpty())
        {
            while (!IsReaded())
            {
                ReadNextBlock();
            }
        }
    }

    /// <summary>
    /// Performs one unit of work for the current stage and advances the state when that stage
    /// reports completion. The order is ReadingTexture, CalculatingBorders, CalculatingTerrainEnds,
    /// GeneratePhysics, CalculatingAngles, Repainting, CopyOriginalTerrain, OK; Empty and OK do
    /// nothing.
    /// </summary>
    public void ReadNextBlock()
    {
        switch (state)
        {
            case TerrainReaderState.ReadingTexture:
                ReadNextTextureBlock();
                if (hasFinishedReadingTexture)
                {
                    state = TerrainReaderState.CalculatingBorders;
                    // The border pass scans the grid again from the top, so the row cursor must
                    // restart.
                    whereImY = 0;
                }
                break;

            case TerrainReaderState.CalculatingBorders:
                CalculateNextBorderBlock();
                if (hasFinishedCalculatingBorders)
                {
                    state = TerrainReaderState.CalculatingTerrainEnds;
                }
                break;

            case TerrainReaderState.CalculatingTerrainEnds:
                CalculateNextTerrainEndsBlock();
                if (hasFinishedCalculatingTerrainEnds)
                {
                    state = TerrainReaderState.GeneratePhysics;
                }
                break;

            case TerrainReaderState.GeneratePhysics:
                if (terrainInfo != null)
                {
                    // BackgroundLoad is called once per step until TerrainInfo reports that it is
                    // loaded.
                    terrainInfo.BackgroundLoad();
                    if (terrainInfo.IsLoaded())
                    {
                        state = TerrainReaderState.CalculatingAngles;
                    }
                }
                break;

            case TerrainReaderState.CalculatingAngles:
                if (terrainInfo != null)
                {
                    // Passes the assigned terrain's world-to-pixel factor, looked up by id, so
                    // currentTerrainId must still match a level terrain.
                    terrainInfo.CalculateAngles(this.physicsManager.GetLevelTerrain(currentTerrainId).worldToTerrainPixelFactor);
                    if (terrainInfo.HasCalculatedAngles())
                    {
                        state = TerrainReaderState.Repainting;
                    }
                }
                break;

            case TerrainReaderState.Repainting:
                // Single-step stage. The snapshot is taken after it, so later restores return
                // cells to their state after this step.
                physicsManager.PrepareTerrainPaintingsMatrix(this.currentTerrainId);
                state = TerrainReaderState.CopyOriginalTerrain;
                break;

            case TerrainReaderState.CopyOriginalTerrain:
                // Copies the whole buffer, not just width × height, making terrainCharedOriginal
                // equal to terrainChared before the state becomes OK.
                for (int i = 0; i < terrainChared.Length; i++)
                    terrainCharedOriginal[i] = terrainChared[i];
                state = TerrainReaderState.OK;
                break;


            default:
                break;
        }
    }

    /// <summary>
    /// Runs steps while the physics manager allows it, so loading can be spread over frames.
    /// Returns true when at least one step ran or when there is nothing to load (Empty or already
    /// OK); returns false only when the manager refused the first step.
    /// </summary>
    public bool ContinueReading()
    {
        int i = 0;
        if (!IsEmpty() && !IsReaded())
        {
            while (!IsReaded() && physicsManager.CanContinueReading())
            {
                ReadNextBlock();
                i++;
            }
            return i > 0;
        }
        return true;
    }

    public bool IsAssignedToTerrain(VD_Terrain terrain)
    {
        // After SetEmpty the id is -1, so this is false for any terrain whose id is not -1.
        return this.currentTerrainId == terrain.id;
    }

    public void SetEmpty()
    {
        state = TerrainReaderState.Empty;
        currentTerrainId = -1;
    }

    public bool IsEmpty()
    {
        return state == TerrainReaderState.Empty;
    }

    public bool IsReaded()
    {
        return state == TerrainReaderState.OK;
    }

    public TerrainReaderState GetCurrentState()
    {
        return state;
    }

    public int GetTerrainId()
    {
        return currentTerrainId;
    }

    /// <summary>
    /// Reads a band of up to blockSize rows starting at whereImY; the last band is shortened to the
    /// remaining rows. Example: height 10, blockSize 4 and whereImY 8 read 2 rows, leave whereImY
    /// at 10 and set the finished flag.
    /// </summary>
    public void ReadNextTextureBlock()
    {
        Color currentColor;
        int finalColorX;
        int finalColorY;
        int relativeColorY;
        // GetPixels returns the band row by row with currentWidth entries per row, hence the index
        // x + relativeY * currentWidth below.
        Color[] blockColors = currentTerrainTexture.GetPixels(0, whereImY, currentWidth, Mathf.Min(blockSize, currentHeight - whereImY));

        for (finalColorY = whereImY; finalColorY < this.currentHeight && finalColorY < whereImY + blockSize; finalColorY++)
        {
            relativeColorY = (finalColorY - whereImY);
            for (finalColorX = 0; finalColorX < this.currentWidth; finalColorX++)
            {
                currentColor = blockColors[(finalColorX) + (relativeColorY * currentWidth)];
                // Exact cyan is tagged NoPhysicsEffectNoBorder here. BasicColorToChar also gives
                // that border to any pixel nearest cyan, so near-cyan shades get it too.
                if (currentColor == Color.cyan)
                {
                    terrainChared[finalColorX + (finalColorY * currentWidth)] = BasicColorToChar(currentColor, TerrainBorder.NoPhysicsEffectNoBorder);
                }
                else
                {
                    terrainChared[finalColorX + (finalColorY * currentWidth)] = BasicColorToChar(currentColor, TerrainBorder.NoBorder);
                }
            }
        }
        // After the loop finalColorY is one past the last row read, which becomes the next band's
        // start.
        whereImY = finalColorY;
        hasFinishedReadingTexture = whereImY >= currentHeight;
    }

    /// <summary>
    /// Clamps to the grid edge, so that neighbour checks at the edge read the nearest edge cell
    /// instead of leaving the grid.
    /// </summary>
    public int CorrectX(int x)
    {
        if (x < 0)
            x = 0;
        if (x > currentWidth - 1)
            x = currentWidth - 1;
        return x;
    }

    public int CorrectY(int y)
    {
        if (y < 0)
            y = 0;
        if (y > currentHeight - 1)
            y = currentHeight - 1;
        return y;
    }

    /// <summary>
    /// A neighbour counts when it is empty space (White with NoBorder) or
    /// NonTraspasableNonPaintable. White cells from cyan carry NoPhysicsEffectNoBorder and so do
    /// not count. Off-grid neighbours are clamped, so at x = 0 the left neighbour is the cell
    /// itself.
    /// </summary>
    private bool IsNearBorder(int x, int y)
    {
        x = CorrectX(x);
        y = CorrectY(y);
        TerrainBorder terrainBorder;
        TerrainColor terrainColor = GetTerrainColorAndBorder(x, y, out terrainBorder);
        return (terrainColor == TerrainColor.White && terrainBorder == TerrainBorder.NoBorder)
            || terrainColor == TerrainColor.NonTraspasableNonPaintable;
    }

    /// <summary>
    /// Marks each non-empty cell in the current band as a border when any of its eight neighbours
    /// satisfies IsNearBorder, turning NoBorder into Border and NoPhysicsEffectNoBorder into
    /// NoPhysicsEffectBorder. Editing the grid in place during the scan does not change later
    /// results. IsNearBorder reads only the color digit or White NoBorder cells, and this pass
    /// never changes White NoBorder cells.
    /// </summary>
    public void CalculateNextBorderBlock()
    {
        TerrainColor terrainColor;
        TerrainBorder terrainBorder;
        int finalColorX;
        int finalColorY;
        for (finalColorY = whereImY; finalColorY < this.currentHeight && finalColorY < whereImY + blockSize; finalColorY++)
        {
            for (finalColorX = 0; finalColorX < this.currentWidth; finalColorX++)
            {
                terrainColor = GetTerrainColorAndBorder(finalColorX, finalColorY, out terrainBorder);
                if (terrainColor != TerrainColor.White || terrainBorder != TerrainBorder.NoBorder)
                {
                    // Each neighbour sets its own bit (1 to 128), but only whether the mask is
                    // non-zero is used. A NonTraspasableNonPaintable cell is itself marked when a
                    // neighbour has the same color, since that color counts as near a border.
                    int border = 0;
                    if (IsNearBorder(finalColorX - 1, finalColorY + 1))
                        border += 1;
                    if (IsNearBorder(finalColorX, finalColorY + 1))
                        border += 2;
                    if (IsNearBorder(finalColorX + 1, finalColorY + 1))
                        border += 4;
                    if (IsNearBorder(finalColorX - 1, finalColorY))
                        border += 8;
                    if (IsNearBorder(finalColorX - 1, finalColorY - 1))
                        border += 16;
                    if (IsNearBorder(finalColorX, finalColorY - 1))
                        border += 32;
                    if (IsNearBorder(finalColorX + 1, finalColorY - 1))
                        border += 64;
                    if (IsNearBorder(finalColorX + 1, finalColorY))
                        border += 128;
                    // Other border kinds, such as terrain ends, are left unchanged.
                    if (border != 0)
                    {
                        if (terrainBorder == TerrainBorder.NoBorder)
                        {
                            terrainChared[finalColorX + (finalColorY * currentWidth)] = TerrainColorToChar(terrainColor, TerrainBorder.Border);
                        }
                        else if (terrainBorder == TerrainBorder.NoPhysicsEffectNoBorder)
                        {
                            terrainChared[finalColorX + (finalColorY * currentWidth)] = TerrainColorToChar(terrainColor, TerrainBorder.NoPhysicsEffectBorder);
                        }
                    }
                }
            }
        }
        whereImY = finalColorY;
        hasFinishedCalculatingBorders = whereImY >= currentHeight;
    }


    TerrainBorder TurnIntoTerrainBorder(TerrainBorder border)
    {
        switch (border)
        {
            case TerrainBorder.Border:
                border = TerrainBorder.TerrainEndBorder;
                break;
            case TerrainBorder.NoBorder:
                border = TerrainBorder.TerrainEnd;
                break;
            case TerrainBorder.NoPhysicsEffectBorder:
                border = TerrainBorder.NoPhysicsEffectTerrainEndBorder;
                break;
            case TerrainBorder.NoPhysicsEffectNoBorder:
                border = TerrainBorder.NoPhysicsEffectTerrainEnd;
                break;
            default:
                break;
        }
        return border;
    }

    public void CalculateNextTerrainEndsBlock()
    {
        hasFinishedCalculatingTerrainEnds = true;
    }

    /// <summary>
    /// Snaps a texel to the nearest of black, magenta, white and cyan by RGB distance, ignoring
    /// alpha. The starting threshold 4 exceeds the largest possible distance, √3 ≈ 1.73, so one
    /// candidate always wins; ties keep the earlier candidate because the comparisons are strict.
    /// Example: pure blue is 1.0 from black, magenta and cyan, so it becomes Black; (0.9, 0.1, 0.9)
    /// is 0.17 from magenta and becomes code 71 with NoBorder.
    /// </summary>
    protected char BasicColorToChar(Color currentColor, TerrainBorder border)
    {
        TerrainColor terrainColor = TerrainColor.White;
        float colorDistance = 4;

        float colorD = Vector3.Distance(new Vector3(currentColor.r, currentColor.g, currentColor.b), new Vector3(Color.black.r, Color.black.g, Color.black.b));
        if(colorD < colorDistance)
        {
            colorDistance = colorD;
            terrainColor = TerrainColor.Black;
        }

        colorD = Vector3.Distance(new Vector3(currentColor.r, currentColor.g, currentColor.b), new Vector3(Color.magenta.r, Color.magenta.g, Color.magenta.b));
        if (colorD < colorDistance)
        {
            colorDistance = colorD;
            terrainColor = TerrainColor.NonTraspasableNonPaintable;
        }
        
        colorD = Vector3.Distance(new Vector3(currentColor.r, currentColor.g, currentColor.b), new Vector3(Color.white.r, Color.white.g, Color.white.b));
        if (colorD < colorDistance)
        {
            colorDistance = colorD;
            terrainColor = TerrainColor.White;
        }

        colorD = Vector3.Distance(new Vector3(currentColor.r, currentColor.g, currentColor.b), new Vector3(Color.cyan.r, Color.cyan.g, Color.cyan.b));
        if (colorD < colorDistance)
        {
            colorDistance = colorD;
            terrainColor = TerrainColor.White;
            // Cyan overrides the caller's border, so cyan is encoded as White with
            // NoPhysicsEffectNoBorder, code 3.
            border = TerrainBorder.NoPhysicsEffectNoBorder;
        }
        return TerrainColorToChar(terrainColor, border);
    }

    /// <summary>
    /// Builds a new texture for viewing the grid: each cell gets its color's swatch, and any border
    /// kind other than NoBorder blends it 50/50 with a tint. Color multiplication scales alpha too,
    /// so Black with TerrainEndBorder gives (0.35, 0, 0) with alpha 0.5 + 0.35 = 0.85. Object and
    /// unlisted colors show grey, and TerrainEnd takes the grey tint.
    /// </summary>
    public Texture2D GeneratePhysicsDebugTexture()
    {
        Texture2D result = new Texture2D(this.currentWidth, this.currentHeight);
        // Point filtering keeps each cell a sharp square when the texture is scaled.
        result.filterMode = FilterMode.Point;
        
        for(int whereX = 0;whereX < this.currentWidth;whereX++)
        {
            for (int whereY = 0; whereY < this.currentHeight; whereY++)
            {
                int id = whereX + (whereY * currentWidth);
                Color colorToSet;
                Color borderColor;
                switch (CharToTerrainColor(terrainChared[id]))
                {
                    case TerrainColor.White:
                        colorToSet = Color.white;
                        break;
                    case TerrainColor.Black:
                        colorToSet = Color.black;
                        break;
                    case TerrainColor.Blue:
                        colorToSet = Color.blue;
                        break;
                    case TerrainColor.Brown:
                        colorToSet = new Color(0.4f,0.2f,0.2f);
                        break;
                    case TerrainColor.Green:
                        colorToSet = Color.green;
                        break;
                    case TerrainColor.Yellow:
                        colorToSet = Color.yellow;
                        break;
                    case TerrainColor.NonTraspasableNonPaintable:
                        colorToSet = Color.magenta;
                        break;
                    case TerrainColor.Red:
                        colorToSet = Color.red;
                        break;
                    default:
                        colorToSet = Color.grey;
                        break;
                }
                if (CharToTerrainBorder(terrainChared[id]) != TerrainBorder.NoBorder)
                {
                    switch (CharToTerrainBorder(terrainChared[id]))
                    {
                        case TerrainBorder.Border:
                            borderColor = Color.red;
                            break;
                        case TerrainBorder.NoPhysicsEffectBorder:
                            borderColor = Color.blue;
                            break;
                        case TerrainBorder.NoPhysicsEffectNoBorder:
                            borderColor = Color.cyan;
                            break;
                        case TerrainBorder.TerrainEndBorder:
                            borderColor = Color.red * 0.7f;
                            break;
                        case TerrainBorder.NoPhysicsEffectTerrainEndBorder:
                            borderColor = Color.blue * 0.7f;
                            break;
                        case TerrainBorder.NoPhysicsEffectTerrainEnd:
                            borderColor = Color.cyan * 0.7f;
                            break;
                        default:
                            borderColor = Color.gray;
                            break;
                    }
                    colorToSet = (colorToSet * 0.5f) + (borderColor * 0.5f);
                }
                result.SetPixel(whereX,whereY,colorToSet); 
            }
        }
        // SetPixel writes only the CPU-side copy; Apply uploads all pixels once at the end.
        result.Apply();
        return result;
    }

    /// <summary>
    /// Recolors a cell only when IsPhysicsPaintable allows it, keeping its border digit, and
    /// reports whether it did. Example: code 3 painted Blue becomes 23 and returns true; code 1 is
    /// left and returns false.
    /// </summary>
    public bool SetTerrainColorIfPhysicsPaintable(int x, int y, TerrainColor terrainColor)
    {
        int index = x + (y * currentWidth);
        char c = terrainChared[index];
        TerrainBorder terrainBorder = CharToTerrainBorder(c);
        TerrainColor currentTerrainColor = CharToTerrainColor(c);

        if (IsPhysicsPaintable(currentTerrainColor, terrainBorder))
        {
            terrainChared[index] = TerrainColorToChar(terrainColor, terrainBorder);
            return true;
        }
        
        return false;
    }

}
