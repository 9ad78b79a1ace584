/*
 * Runs the sliding-tile board. At Start it builds a pool of maxCellsX by maxCellsY tiles, and each
 * level activates the first cellsX by cellsY of them. solvedTiles is indexed by each tile's home
 * cell, and currTiles by the cell it occupies now. Coordinate helpers convert between screen,
 * world, cell and tile-local points and wrap points and cells around the board's edges. Update
 * starts a drag when the first touch is pressed on a board cell while idle, and ends it on
 * release. isIdle then stays false until OnSnapBackDone rebuilds currTiles from the tiles'
 * positions.
 */
using System;
using Nemerle.Core;
using TouchExtension;
using UnityEngine;

public class TileGrid : MonoBehaviour
{
    private static void Assert(bool condition, int line, string expression)
    {
        if (!condition)
        {
            throw new AssertionException("Scripts/TileGrid.n", line, expression, "");
        }
    }

    public Camera mainCamera;

    public Tile tilePrefab;

    /// <summary>
    /// Overwritten by ResetLevel. Each dimension must stay within 1..10 so IndexOfCell stays inside
    /// the 100-slot pool.
    /// </summary>
    public int cellsX = 2;

    public int cellsY = 2;

    public string imageName = "Boards/tropical-paradise";

    /// <summary>
    /// Both speeds are passed to Mover.Step.Lerp: snapSpeed for the snap-back, dragSpeed for
    /// following the finger.
    /// </summary>
    public float snapSpeed = 10;

    public float dragSpeed = 200;

    public Touches touches;

    public const int maxCellsX = 10;

    public const int maxCellsY = 10;

    /// <summary>
    /// solvedTiles keeps the same tile at each index for the life of the grid. currTiles holds the
    /// same objects, reordered by where they sit now.
    /// </summary>
    private Tile[] solvedTiles;

    private Tile[] currTiles;

    public void Invariant()
    {
        Assert(cellsX > 0, 41, "cellsX > 0");
        Assert(cellsY > 0, 42, "cellsY > 0");
    }

    public void Start()
    {
        // Hides the grid's own mesh; only the tiles are drawn.
        renderer.enabled = false;
        solvedTiles = new Tile[maxCellsX * maxCellsY];
        for (int i = 0; i < solvedTiles.Length; ++i)
        {
            // Each tile is parented with unit local scale so it inherits the grid's scale, then
            // disabled until CommitSettings chooses it.
            solvedTiles[i] = (Tile)GameObject.Instantiate(tilePrefab);
            solvedTiles[i].grid = this;
            solvedTiles[i].gameObject.transform.parent = transform;
            solvedTiles[i].gameObject.transform.localScale = Vector3.one;
            solvedTiles[i].Invariant();
            solvedTiles[i].gameObject.SetActive(false);
        }
        // Array.Clone is shallow: a separate array holding the same tile references.
        currTiles = (Tile[])solvedTiles.Clone();
        CommitSettings();
    }

    public Vector3 ScreenPointToWorld(Vector2 point)
    {
        // ScreenToWorldPoint takes depth from the camera, so the gap in z to the grid plane puts
        // the point on the grid.
        float zProjected = transform.position.z - mainCamera.transform.position.z;
        return mainCamera.ScreenToWorldPoint(new Vector3(point.x, point.y, zProjected));
    }

    public IntVector2 WorldPointToCell(Vector3 point)
    {
        // Undoes the grid scale, then shifts by half the grid so its left or bottom edge maps to
        // 0. For 3 cells at scale 25, x = -25 gives -1 + 1.5 = 0.5, which is cell 0. Results may
        // fall outside the board, so callers check CellExists.
        float floatX = point.x / transform.localScale.x;
        float floatY = point.y / transform.localScale.y;
        float adjFloatX = floatX + cellsX / 2f;
        float adjFloatY = floatY + cellsY / 2f;
        return new IntVector2(Mathf.FloorToInt(adjFloatX), Mathf.FloorToInt(adjFloatY));
    }

    public IntVector2 ScreenPointToCell(Vector2 point)
    {
        return WorldPointToCell(ScreenPointToWorld(point));
    }

    /// <summary>
    /// Cell centre in grid units, one unit per cell. With 3 cells, cell 0 maps to -1 and cell 2
    /// maps to 1.
    /// </summary>
    public Vector3 CellToTileLocalPoint(IntVector2 cell)
    {
        float locX = cell.x - (cellsX - 1) / 2f;
        float locY = cell.y - (cellsY - 1) / 2f;
        return new Vector3(locX, locY, 0);
    }

    /// <summary>
    /// Wraps x and y into localMin..localMax; z is kept.
    /// </summary>
    public Vector3 WrapLocalPoint(Vector3 localPoint)
    {
        return new Vector3(Util.Repeat(localPoint.x, localMin.x, localMax.x),
                           Util.Repeat(localPoint.y, localMin.y, localMax.y),
                           localPoint.z);
    }

    public Vector3 WrapWorldPoint(Vector3 worldPoint)
    {
        return new Vector3(Util.Repeat(worldPoint.x, worldMin.x, worldMax.x),
                           Util.Repeat(worldPoint.y, worldMin.y, worldMax.y),
                           worldPoint.z);
    }

    /// <summary>
    /// True when wrapping would change x or y by more than Mathf.Approximately tolerates.
    /// </summary>
    public bool NeedsWrappedLocalPoint(Vector3 localPoint)
    {
        return !(Mathf.Approximately(localPoint.x,
                     Util.Repeat(localPoint.x, localMin.x, localMax.x)) &&
                 Mathf.Approximately(localPoint.y,
                     Util.Repeat(localPoint.y, localMin.y, localMax.y)));
    }

    public bool NeedsWrappedWorldPoint(Vector3 worldPoint)
    {
        return !(Mathf.Approximately(worldPoint.x,
                     Util.Repeat(worldPoint.x, worldMin.x, worldMax.x)) &&
                 Mathf.Approximately(worldPoint.y,
                     Util.Repeat(worldPoint.y, worldMin.y, worldMax.y)));
    }

    public bool CellExists(IntVector2 cell)
    {
        return cell.x >= 0 && cell.y >= 0 && cell.x < cellsX && cell.y < cellsY;
    }

    public int IndexOfCell(IntVector2 cell)
    {
        return IndexOfCell(cell.x, cell.y);
    }

    /// <summary>
    /// Row-major with no bounds check. With cellsX = 3, cell (2, 1) gives index 5.
    /// </summary>
    public int IndexOfCell(int x, int y)
    {
        return x + y * cellsX;
    }

    public Tile SolvedTileAt(IntVector2 cell)
    {
        return SolvedTileAt(cell.x, cell.y);
    }

    public Tile SolvedTileAt(int x, int y)
    {
        return solvedTiles[IndexOfCell(x, y)];
    }

    public Tile CurrTileAt(int x, int y)
    {
        return currTiles[IndexOfCell(x, y)];
    }

    public Tile CurrTileAt(IntVector2 cell)
    {
        return CurrTileAt(cell.x, cell.y);
    }

    /// <summary>
    /// Up increases y. Only the changed coordinate is wrapped, by Util.Repeat over that axis's cell
    /// count.
    /// </summary>
    public IntVector2 AdjacentCell(IntVector2 cell, Direction4 direction)
    {
        IntVector2 dst = cell;
        switch (direction)
        {
            case Direction4.Up:
                dst.y = Util.Repeat(cell.y + 1, cellsY);
                break;
            case Direction4.Down:
                dst.y = Util.Repeat(cell.y - 1, cellsY);
                break;
            case Direction4.Left:
                dst.x = Util.Repeat(cell.x - 1, cellsX);
                break;
            case Direction4.Right:
                dst.x = Util.Repeat(cell.x + 1, cellsX);
                break;
        }

        return dst;
    }

    public Tile CurrAdjacentTile(Tile tile, Direction4 direction)
    {
        return CurrTileAt(AdjacentCell(tile.currCell, direction));
    }

    /// <summary>
    /// Resets the board to its solved layout: rescales, disables the whole pool, then enables and
    /// inits the tile for each home cell. currTiles then matches solvedTiles over the active cells.
    /// </summary>
    public void CommitSettings()
    {
        Invariant();
        UpdateScaling();

        isIdle = true;
        for (int i = 0; i < solvedTiles.Length; ++i)
        {
            solvedTiles[i].gameObject.SetActive(false);
        }
        for (int x = 0; x < cellsX; ++x)
        {
            for (int y = 0; y < cellsY; ++y)
            {
                Tile solvedTile = SolvedTileAt(x, y);
                solvedTile.gameObject.SetActive(true);
                solvedTile.Init(x, y);
                currTiles[IndexOfCell(x, y)] = solvedTile;
            }
        }
    }

    private bool isIdle = true;

    public bool IsIdle
    {
        get { return isIdle; }
    }

    public void Update()
    {
        {
            // prevAspect starts at 0, so the first frame also rescales.
            float newAspect = mainCamera.aspect;
            if (prevAspect != newAspect)
            {
                UpdateScaling();
                prevAspect = newAspect;
            }
        }

        TouchInfo? touch = touches.Get(0);

        // Only a press on an existing cell while idle starts a drag. isIdle stays false until the
        // snap-back completes.
        if (touch.IsPressed() && isIdle)
        {
            Vector2 touchPosition = touch.Value.position;
            Vector3 dragWorldPoint = ScreenPointToWorld(touchPosition);
            IntVector2 dragCell = WorldPointToCell(dragWorldPoint);
            if (CellExists(dragCell))
            {
                isIdle = false;
                dragTile = CurrTileAt(dragCell);
                dragTile.drag.StartDrag(dragWorldPoint - dragTile.transform.position);
            }
        }

        // Clearing dragTile makes any further release before OnSnapBackDone a no-op.
        if (touch.IsReleased() && !isIdle)
        {
            if (dragTile != null)
            {
                dragTile.drag.EndDrag();
                dragTile = null;
            }
        }
    }

    /// <summary>
    /// For a 5x4 board on a 16:9 camera, 1.25 &lt; 1.78, so the height fits: scale is 100/4 = 25.
    /// For 3x3 on a 0.75 portrait camera, the width fits: 100 * 0.75 / 3 = 25.
    /// </summary>
    private void UpdateScaling()
    {
        float aspect = (float)cellsX / (float)cellsY;

        // We cannot simply rescale the objects in the scene.  Because the
        // camera is perspective it is important that we not change the
        // coordinate system, lest the ratios of distances among the pieces get
        // bollixed.
        //
        // The existing coordinate system is centered on the grid, with some
        // world size not determined here.  The camera viewport has a field of
        // view with a defined aspect ratio.  Our driving score is some fixed
        // logical area size in logical units, a logical size minor.
        float logicalSizeMinor = GameSceneGlobal.logicalScreenSizeMinor;
        float scale;
        if (aspect < mainCamera.aspect)
        {
            scale = logicalSizeMinor / cellsY;
        }
        else
        {
            scale = (logicalSizeMinor * mainCamera.aspect) / cellsX;
        }

        transform.localScale = new Vector3(scale, scale, 1);
        // Local bounds are half the cell count each side of the centre. World bounds include the
        // grid's position and scale, so they must be recomputed whenever the scale changes.
        localMin = new Vector3(-cellsX / 2f, -cellsY / 2f, 0);
        localMax = new Vector3(cellsX / 2f, cellsY / 2f, 0);
        worldMin = this.transform.TransformPoint(localMin);
        worldMax = this.transform.TransformPoint(localMax);
    }

    /// <summary>
    /// level starts at -1, so the first call selects level 0; after 5 it wraps back to 0.
    /// </summary>
    public void NextLevel()
    {
        level += 1;
        if (level >= numLevels)
        {
            level = 0;
        }
        ResetLevel();
    }

    /// <summary>
    /// Six presets alternate between two images while the board grows. CommitSettings applies the
    /// new size and image.
    /// </summary>
    public void ResetLevel()
    {
        Assert(level >= 0, 273, "level >= 0");
        Assert(level < numLevels, 274, "level < numLevels");
        switch (level)
        {
            case 0:
                imageName = "Boards/yosemite-meadows";
                cellsX = 3;
                cellsY = 3;
                break;
            case 1:
                imageName = "Boards/tropical-paradise";
                cellsX = 3;
                cellsY = 3;
                break;
            case 2:
                imageName = "Boards/yosemite-meadows";
                cellsX = 3;
                cellsY = 4;
                break;
            case 3:
                imageName = "Boards/tropical-paradise";
                cellsX = 3;
                cellsY = 4;
                break;
            case 4:
                imageName = "Boards/yosemite-meadows";
                cellsX = 5;
                cellsY = 4;
                break;
            case 5:
                imageName = "Boards/tropical-paradise";
                cellsX = 5;
                cellsY = 4;
                break;
            default:
                throw new Exception("Invalid level: " + level);
        }
        CommitSettings();
    }

    /// <summary>
    /// Called by TileDrag when a snap-back arrives, re-enabling drags.
    /// </summary>
    public void OnSnapBackDone()
    {
        isIdle = true;
        RefreshCurrTiles();
    }

    /// <summary>
    /// Rebuilds currTiles from the world positions of the active tiles, which must each be snapped
    /// and wrapped inside the board. If two tiles land in one cell, another slot stays null and the
    /// check below throws.
    /// </summary>
    private void RefreshCurrTiles()
    {
        // Clear the currTiles.
        for (int i = 0; i < cellsX * cellsY; ++i)
        {
            currTiles[i] = null;
        }
        // For all solved tiles, fill in the simple cases.
        for (int i = 0; i < cellsX * cellsY; ++i)
        {
            // For i below cellsX * cellsY, solvedTiles[i] is the tile whose home index is i.
            IntVector2 cellInUnclampedCurrent = WorldPointToCell(solvedTiles[i].transform.position);
            solvedTiles[i].currCell = cellInUnclampedCurrent;
            currTiles[IndexOfCell(cellInUnclampedCurrent)] = solvedTiles[i];
        }
        for (int x = 0; x < cellsX; ++x)
        {
            for (int y = 0; y < cellsY; ++y)
            {
                if (CurrTileAt(x, y) == null)
                {
                    throw new Exception("Missing tile: CurrTileAt(" + x + "," + y + ") is null");
                }
            }
        }
    }

    /// <summary>
    /// Set by UpdateScaling and read by the wrap helpers.
    /// </summary>
    public Vector3 localMin;

    public Vector3 localMax;

    public Vector3 worldMin;

    public Vector3 worldMax;

    private Tile dragTile;

    private const int numLevels = 6;

    private float prevAspect = 0;

    /// <summary>
    /// -1 means no level has been chosen yet, so the first NextLevel selects level 0.
    /// </summary>
    private int level = -1;
}
