using UnityEngine;


/*
* Wrapped copy creates a render copy on opposite side of grid, creating a visual loop effect.
*/
public class TileWrappedCopy : MonoBehaviour {
  public Tile tile;
  public Tile wrappedTile;

  public void Start() {
  }

  /// <summary>
  /// The copy is a child of the tile, so it follows every move. Update only sets its offset.
  /// Calling Init again reuses the existing copy.
  /// </summary>
  public void Init(Tile original) {
    tile = original;

    if (wrappedTile == null) {
      wrappedTile = (Tile)Instantiate(tile);
    }

    // @PERFORMANCE 
    // Most of this should be fixed at start and shouldn't be set each time
    wrappedTile.transform.parent = tile.transform;
    wrappedTile.transform.localScale = Vector3.one;
    wrappedTile.transform.localPosition = Vector3.zero;
    wrappedTile.renderer.material = tile.renderer.material;
    wrappedTile.Invariant();
    // Starts hidden until Update finds the tile over an edge.
    wrappedTile.gameObject.SetActive(false);
  }

  public void Update() {
    
    if (wrappedTile != null) {
      var tpos = transform.localPosition;
      var grid = tile.grid;
      bool showCopy = false;

      // Update visibility of copies (this is ugly)
      if (tpos.x - 0.5f < grid.localMin.x) {
        // Half a cell crosses the left edge, so the copy sits one grid width to the right. For
        // example, cellsX = 4 gives an offset of +4.
        wrappedTile.transform.localPosition = new Vector3(grid.cellsX, 0f, 0f);
        showCopy = true;
      } else if (tpos.x + 0.5f > grid.localMax.x) {
        // checked throws only if cellsX is int.MinValue.
        wrappedTile.transform.localPosition = new Vector3(checked(-grid.cellsX), 0f, 0f);
        showCopy = true;
      } else if (tpos.y - 0.5f < grid.localMin.y) {
        wrappedTile.transform.localPosition = new Vector3(0f, grid.cellsY, 0f);
        showCopy = true;
      } else if (tpos.y + 0.5f > grid.localMax.y) {
        wrappedTile.transform.localPosition = new Vector3(0f, checked(-grid.cellsY), 0f);
        showCopy = true;
      } else {
        showCopy = false;
      }

      // Only the first crossed edge is used, with x before y, so a tile over a corner shows one
      // copy. SetActive runs only on a change.
      if (showCopy != wrappedTile.gameObject.activeSelf) {
        wrappedTile.gameObject.SetActive(showCopy);
      }
    }
  }
}
