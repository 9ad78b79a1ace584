using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Builds in code the scene and the tile prefab that the game's Unity scene would hold, and plays
/// the start's commands on it, each one frame. The program and the tests build it through here.
/// </summary>
public class Scene {
  public readonly Camera camera;
  public readonly Touches touches;
  public readonly Tile tilePrefab;
  public readonly TileGrid grid;
  public readonly GameSceneGlobal game;
  private readonly bool touch;

  public Scene(bool touch) {
    Engine.Reset();
    Engine.deviceType = touch ? DeviceType.Handheld : DeviceType.Desktop;
    this.touch = touch;

    camera = new GameObject("Main Camera").AddComponent<Camera>();
    touches = new GameObject("Touches").AddComponent<Touches>();

    var prefab = new GameObject("Tile");
    prefab.SetActive(false);
    prefab.AddComponent<Renderer>();
    tilePrefab = prefab.AddComponent<Tile>();
    tilePrefab.image = prefab.AddComponent<TileImage>();
    tilePrefab.drag = prefab.AddComponent<TileDrag>();
    tilePrefab.push = prefab.AddComponent<TilePush>();
    tilePrefab.mover = prefab.AddComponent<Mover>();
    tilePrefab.wrappedCopy = prefab.AddComponent<TileWrappedCopy>();
    tilePrefab.image.tile = tilePrefab;
    tilePrefab.drag.tile = tilePrefab;
    tilePrefab.push.tile = tilePrefab;
    tilePrefab.wrappedCopy.tile = tilePrefab;

    var gridObject = new GameObject("TileGrid");
    gridObject.AddComponent<Renderer>();
    grid = gridObject.AddComponent<TileGrid>();
    grid.mainCamera = camera;
    grid.tilePrefab = tilePrefab;
    grid.touches = touches;

    game = new GameObject("GameSceneGlobal").AddComponent<GameSceneGlobal>();
    game.tileGrid = grid;
  }

  /// <summary>
  /// Plays one command: down X Y, move X Y, up (the left mouse button, or finger 0 on a handheld),
  /// key NAME, resize W H, or wait N. Returns false, playing nothing, when the line cannot be read.
  /// </summary>
  public bool Run(string line) {
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string verb = words.Length > 0 ? words[0] : "";
    if (verb == "key" && words.Length == 2 && Enum.TryParse(words[1], out KeyCode key)) {
      Engine.keys.Add(key);
      Engine.PlayFrame();
      Engine.keys.Remove(key);
      return true;
    }
    var numbers = new int[Math.Max(words.Length - 1, 0)];
    for (int i = 0; i < numbers.Length; i++) {
      if (!int.TryParse(words[i + 1], out numbers[i])) {
        return false;
      }
    }
    int frames = 1;
    if ((verb == "down" || verb == "move") && numbers.Length == 2) {
      var point = new Vector2(numbers[0], numbers[1]);
      if (!touch) {
        Engine.mousePosition = new Vector3(point.x, point.y, 0f);
        Engine.mouseButtons[0] |= verb == "down";
      } else if (verb == "down" || Engine.fingers.ContainsKey(0)) {
        Engine.fingers[0] = point;
      }
    } else if (verb == "up" && numbers.Length == 0) {
      Engine.mouseButtons[0] = false;
      Engine.fingers.Remove(0);
    } else if (verb == "resize" && numbers.Length == 2 && numbers[0] > 0 && numbers[1] > 0) {
      Engine.screenWidth = numbers[0];
      Engine.screenHeight = numbers[1];
    } else if (verb == "wait" && numbers.Length == 1 && numbers[0] >= 0) {
      frames = numbers[0];
    } else {
      return false;
    }
    for (int i = 0; i < frames; i++) {
      Engine.PlayFrame();
    }
    return true;
  }

  /// <summary>The grid's tiles, shown or not; wrapped copies are the tiles' children and not among them.</summary>
  public IEnumerable<Tile> Tiles() {
    return Engine.objects.Where(o => o.transform.parent == grid.transform).Select(o => o.GetComponent<Tile>());
  }

  /// <summary>
  /// The board as the tiles now stand: a heading line, then one line a row, top row first, giving
  /// the picture piece of the tile in each cell, found from the tile's position.
  /// </summary>
  public string Board() {
    var pieces = new string[grid.cellsX, grid.cellsY];
    foreach (Tile tile in Tiles().Where(t => t.gameObject.activeSelf)) {
      IntVector2 cell = grid.WorldPointToCell(tile.transform.position);
      if (grid.CellExists(cell)) {
        pieces[cell.x, cell.y] = tile.image.textureCellX + "," + tile.image.textureCellY;
      }
    }
    var board = new StringBuilder();
    board.AppendLine(grid.imageName + " " + grid.cellsX + "x" + grid.cellsY + (grid.IsIdle ? " idle" : " busy"));
    for (int y = grid.cellsY - 1; y >= 0; y--) {
      board.AppendLine(string.Join(" ", Enumerable.Range(0, grid.cellsX).Select(x => pieces[x, y] ?? ".")));
    }
    return board.ToString();
  }
}
