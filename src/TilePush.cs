using UnityEngine;
using Nemerle.Core;

/// <summary>
/// Pushes chain from tile to tile, each moving one cell along the same direction.
/// </summary>
public class TilePush : MonoBehaviour {
  public Tile tile;
  private bool isReceivingPush;
 
  
  public void Start() {
    this.isReceivingPush = false;
  }

  /*
  * Send a push from a tile in the given direction
  */
  public void SendPush(Direction4 direction, Vector3 localPosition) {
    Tile neighbor = tile.CurrAdjacentTile(direction);

    Vector3 nextPos;
    switch (direction) {
      // Local positions are in grid cells, one cell per unit.
      case Direction4.Up:    nextPos = new Vector3(localPosition.x, localPosition.y + 1); break;
      case Direction4.Down:  nextPos = new Vector3(localPosition.x, localPosition.y - 1); break;
      case Direction4.Left:  nextPos = new Vector3(localPosition.x - 1, localPosition.y); break;
      case Direction4.Right: nextPos = new Vector3(localPosition.x + 1, localPosition.y); break;
      default: throw new MatchFailureException();
    }

    neighbor.push.ReceivePush(direction, nextPos);
  } 

  /*
  * Receive a push from another tile in the given direction
  */
  public void ReceivePush(Direction4 direction, Vector3 localPosition) {
    // The chain stops at a tile being dragged or snapping back. isReceivingPush stops a push that
    // wraps round to this tile from recursing forever.
    if (tile.drag.IsDragging || tile.drag.IsSnapBack || isReceivingPush) {
      return;
    } 

    // Update tile visual position
    tile.transform.localPosition = localPosition;

    // Wrap around level if tile went past the bounds
    tile.WrapLocation();
    
    // Continue push 
    isReceivingPush = true;
    SendPush(direction, localPosition);
    isReceivingPush = false;
  }
}
