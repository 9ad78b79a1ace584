using Nemerle.Core;
using UnityEngine;

/// <summary>
///
/// A 'Tile' consists of an 'Image' part, and a 'Drag' control part.  At
/// first, these are kept distinct because the logic of holding a piece to
/// be dragged, dragging it, snapping it back, ... is different from the
/// logic of which image is on which tile, but later we might add
/// associating logic to the image ID validated by the drag ...
/// </summary>
public class Tile : MonoBehaviour
{
    private static void Assert(bool condition, int line, string expression)
    {
        if (!condition)
        {
            throw new AssertionException("Scripts/Tile.n", line, expression, "");
        }
    }

    public void Invariant()
    {
        Assert(grid != null, 32, "grid != null");

        Assert(image != null, 34, "image != null");
        Assert(drag != null, 35, "drag != null");

        Assert(image.tile == this, 37, "image.tile == this");
        Assert(drag.tile == this, 38, "drag.tile == this");

        Assert(image.gameObject == gameObject, 40, "image.gameObject == gameObject");
        Assert(drag.gameObject == gameObject, 41, "drag.gameObject == gameObject");

        Assert(gameObject.transform == transform, 43, "gameObject.transform == transform");
        Assert(image.transform == transform, 44, "image.transform == transform");
        Assert(drag.transform == transform, 45, "drag.transform == transform");

        // Wrapped-copy links are checked only after Init has set them up.
        if (isInited)
        {
            if (wrappedCopy != null)
            {
                Assert(wrappedCopy.tile == this, 51, "wrappedCopy.tile == this");
                Assert(wrappedCopy.gameObject == gameObject, 52, "wrappedCopy.gameObject == gameObject");
                Assert(wrappedCopy.transform == transform, 53, "wrappedCopy.transform == transform");
            }
            // A tile's wrapped copy may point to another tile, but that tile's wrapped copy must
            // not point onward, so wrap links never chain more than one step.
            Assert(wrappedCopy.wrappedTile == null
                       || wrappedCopy.wrappedTile.wrappedCopy.wrappedTile == null,
                   56,
                   "wrappedCopy.wrappedTile == null || wrappedCopy.wrappedTile.wrappedCopy.wrappedTile == null");
        }
    }

    public TileGrid grid;

    public TileImage image;

    public TileDrag drag;

    public void Start()
    {
        Invariant();
    }

    /// <summary>
    /// Solved and current cell both start at the solved position, so every level begins in the
    /// solved arrangement.
    /// </summary>
    public void Init(int solvedCellX, int solvedCellY)
    {
        image.Init(solvedCellX, solvedCellY);
        solvedCell = new IntVector2(solvedCellX, solvedCellY);
        currCell = new IntVector2(solvedCellX, solvedCellY);
        // The wrapped copy is initialised before drag state is reset and before isInited is set,
        // so the final Invariant sees a complete tile.
        wrappedCopy.Init(this);
        drag.Init();
        isInited = true;
        Invariant();
    }

    public Tile CurrAdjacentTile(Direction4 direction)
    {
        return grid.CurrAdjacentTile(this, direction);
    }

    public void WrapLocation()
    {
        // Keeps a tile that was dragged past an edge inside the grid's local bounds, so it
        // reappears on the opposite side.
        transform.localPosition = grid.WrapLocalPoint(transform.localPosition);
    }

    public TilePush push;

    public Mover mover;

    public float gridCellsX = 3f;

    public float gridCellsY = 3f;

    public string imageName = "Boards/tropical-paradise";

    public TileWrappedCopy wrappedCopy;

    public IntVector2 solvedCell;

    public IntVector2 currCell;

    private bool isInited = false;
}
