/*
 * Drags one tile along a single axis under the first touch, then snaps it to the nearest cell.
 * TileGrid.Update calls StartDrag on press and EndDrag on release. Between them, Update computes a
 * target from the touch each frame and hands it to the tile's Mover. The drag axis is locked once
 * movement passes minDragDistance, and targets outside the grid are wrapped. Every Mover step
 * reports the tile's local position and push direction to TilePush. When the snap-back arrives,
 * SnapBackDone wraps the tile and calls TileGrid.OnSnapBackDone, which makes the grid idle again.
 */
using Nemerle.Builtins;
using Nemerle.Core;
using UnityEngine;

public class TileDrag : MonoBehaviour
{
    public Tile tile;

    private static void Assert(bool condition, int line, string expression)
    {
        if (!condition)
        {
            throw new AssertionException("Scripts/TileDrag.n", line, expression, "");
        }
    }

    /// <summary>
    /// Checks the links to the owning Tile and its grid, throwing AssertionException at the first
    /// one that fails.
    /// </summary>
    public void Invariant()
    {
        Assert(tile != null, 23, "tile != null");

        Assert(tile.drag == this, 24, "tile.drag == this");

        Assert(tile.grid != null, 25, "tile.grid != null");
    }

    public void Start()
    {
        Invariant();
    }

    /// <summary>
    /// Runs from Tile.Init and at the end of EndDrag. dragDirection is reset by StartDrag instead,
    /// and isSnapBack is cleared only by SnapBackDone.
    /// </summary>
    public void Init()
    {
        isDragging = false;
        dragPoint = Vector3.zero;
        dragStart = Vector3.zero;
    }

    public bool IsDragging
    {
        get { return isDragging; }
    }

    public bool IsSnapBack
    {
        get { return isSnapBack; }
    }

    /// <summary>
    /// World-unit threshold. The axis stays undecided until the dominant component of the
    /// displacement strictly exceeds it, so with 0 the first frame with any movement locks it.
    /// </summary>
    public float minDragDistance = 0f;

    private bool isDragging = false;

    private bool isSnapBack = false;

    private DragDirection dragDirection = DragDirection.TBD;

    private Vector3 dragPoint;

    private Vector3 dragStart;

    private Vector2 prevMousePos;

    /// <summary>
    /// dragPoint is the offset from the tile's position to the touch's world point. Subtracting it
    /// from later touch points keeps the same spot of the tile under the finger. dragStart anchors
    /// the axis the drag is held to.
    /// </summary>
    public void StartDrag(Vector3 dragPoint)
    {
        this.dragPoint = dragPoint;
        this.dragStart = transform.position;
        isDragging = true;
        dragDirection = DragDirection.TBD;
        prevMousePos = tile.grid.touches.Get(0).Value.position;
    }

    public void EndDrag()
    {
        // The target cell is taken from where the tile is now, and its centre is converted back to
        // world space through the grid's transform.
        IntVector2 nearestSolvedCell = tile.grid.WorldPointToCell(transform.position);
        Vector3 nearestSolvedCellLocal = tile.grid.CellToTileLocalPoint(nearestSolvedCell);
        Vector3 nearestSolvedCellWorld = tile.grid.transform.TransformPoint(nearestSolvedCellLocal);

        Direction4 pushDirection;
        // A tile left of (or below) the cell centre must move right (or up) to reach it. If no
        // axis was ever locked, the vertical branch is used.
        if (dragDirection == DragDirection.Horiz)
        {
            if (tile.transform.position.x < nearestSolvedCellWorld.x)
            {
                pushDirection = Direction4.Right;
            }
            else
            {
                pushDirection = Direction4.Left;
            }
        }
        else
        {
            if (tile.transform.position.y < nearestSolvedCellWorld.y)
            {
                pushDirection = Direction4.Up;
            }
            else
            {
                pushDirection = Direction4.Down;
            }
        }

        // Stays true until SnapBackDone runs at arrival.
        isSnapBack = true;
        tile.mover.MoveTo(new Mover.Target.Point(nearestSolvedCellWorld),
                          Mover.AtTarget.StopAt,
                          new Mover.Step.Lerp(tile.grid.snapSpeed),
                          Mover.defaultSqrHitRadius,
                          new SnapBackDone(this),
                          new SendPushStep(this, pushDirection));
        // Clearing isDragging after queuing the snap-back stops Update from overwriting that
        // target with drag targets.
        Init();
    }

    public void Update()
    {
        if (isDragging)
        {
            TouchInfo touch = tile.grid.touches.Get(0).Value;
            Vector2 mousePos = touch.position;
            Vector3 worldPoint = tile.grid.ScreenPointToWorld(mousePos);
            // Where the tile's position must be for the grabbed spot to sit under the finger.
            Vector3 unnormalizedDesiredWorldPoint = worldPoint - dragPoint;
            // A point outside worldMin..worldMax is brought back into range by WrapWorldPoint, so
            // a tile dragged off one edge reappears on the other.
            bool needsWrap = tile.grid.NeedsWrappedWorldPoint(unnormalizedDesiredWorldPoint);
            Vector3 desiredWorldPoint = needsWrap
                ? tile.grid.WrapWorldPoint(unnormalizedDesiredWorldPoint)
                : unnormalizedDesiredWorldPoint;

            Vector3 desiredDelta = desiredWorldPoint - dragStart;
            // Picks the dominant axis. For a delta of (3, -1) the drag is horizontal and
            // mouseMoved is 3.
            bool dragHoriz = Mathf.Abs(desiredDelta.x) > Mathf.Abs(desiredDelta.y);
            float mouseMoved = dragHoriz ? desiredDelta.x : desiredDelta.y;

            prevMousePos = mousePos;

            // Until the threshold is passed the frame returns without moving the tile. Once
            // locked, the axis stays for the rest of the drag even if the other component later
            // dominates.
            if (dragDirection == DragDirection.TBD)
            {
                if (Mathf.Abs(mouseMoved) > minDragDistance)
                {
                    dragDirection = dragHoriz
                        ? DragDirection.Horiz
                        : DragDirection.Vert;
                }
                else
                {
                    return;
                }
            }

            // Wraps the tile's current position too, so it and the wrapped target lie on the same
            // side of the grid.
            if (needsWrap)
            {
                tile.WrapLocation();
            }

            // Treat "mouse" location as if it is really the tile's location, and it
            // is the other tiles which move to snap to the grid, so that the user
            // always sees the tile they are touching.  Treat this sideways drag as
            // if it were an update.
            Vector3 newTarget = dragDirection == DragDirection.Horiz
                ? new Vector3(desiredWorldPoint.x, dragStart.y, dragStart.z)
                : new Vector3(dragStart.x, desiredWorldPoint.y, dragStart.z);

            // Taken from the sign of the total displacement on the locked axis. A zero delta gives
            // Left or Down.
            Direction4 pushDirection;
            if (dragDirection == DragDirection.Horiz)
            {
                if (desiredDelta.x > 0)
                {
                    pushDirection = Direction4.Right;
                }
                else
                {
                    pushDirection = Direction4.Left;
                }
            }
            else
            {
                if (desiredDelta.y > 0)
                {
                    pushDirection = Direction4.Up;
                }
                else
                {
                    pushDirection = Direction4.Down;
                }
            }

            // Continue keeps the mover on target while the drag goes on; each frame replaces the
            // previous target.
            tile
                .mover
                .MoveTo(new Mover.Target.Point(newTarget),
                        Mover.AtTarget.Continue,
                        new Mover.Step.Lerp(tile.grid.dragSpeed),
                        null,
                        new SendPushStep(this, pushDirection));
        }
    }

    /// <summary>
    /// Completion callback for the snap-back. Wrapping comes before OnSnapBackDone because the grid
    /// then rebuilds its cell map from the tiles' world positions.
    /// </summary>
    private sealed class SnapBackDone : FunctionVoid<Mover>
    {
        private readonly TileDrag drag;

        public SnapBackDone(TileDrag drag)
        {
            this.drag = drag;
        }

        public override void apply_void(Mover mover)
        {
            drag.isSnapBack = false;
            drag.tile.WrapLocation();
            drag.tile.grid.OnSnapBackDone();
        }
    }

    /// <summary>
    /// Per-step callback. It carries the direction chosen when the move was queued, not one
    /// recomputed at each step.
    /// </summary>
    private sealed class SendPushStep : FunctionVoid<Mover>
    {
        private readonly TileDrag drag;

        private readonly Direction4 pushDirection;

        public SendPushStep(TileDrag drag, Direction4 pushDirection)
        {
            this.drag = drag;
            this.pushDirection = pushDirection;
        }

        public override void apply_void(Mover mover)
        {
            drag.tile.push.SendPush(pushDirection, drag.transform.localPosition);
        }
    }

    /// <summary>
    /// TBD until the drag passes minDragDistance, then fixed until the next StartDrag.
    /// </summary>
    private enum DragDirection
    {
        TBD,
        Horiz,
        Vert
    }
}
