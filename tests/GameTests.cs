/*
 * Drives the game end to end through Scene, the way the program does. Play builds a scene, plays
 * its first frame and runs commands, each of which must be readable. The tests then compare Board
 * text, Engine state or grid components with expected values. Several tests first press LeftAlt to
 * leave the starting 2x2 board for the 3x3 level written out in Level0. The last few call Util,
 * Mover and TileGrid directly with worked values.
 */
using System;
using System.Linq;
using Nemerle.Builtins;
using Nemerle.Core;
using UnityEngine;
using Xunit;

// The engine stand-in plays one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
  private const string Level0 = "Boards/yosemite-meadows 3x3 idle\n0,2 1,2 2,2\n0,1 1,1 2,1\n0,0 1,0 2,0\n";
  /// <summary>
  /// Level0 with the middle row slid one cell right and wrapped: 0,1 1,1 2,1 becomes 2,1 0,1 1,1.
  /// </summary>
  private const string Level0RowDragged = "Boards/yosemite-meadows 3x3 idle\n0,2 1,2 2,2\n2,1 0,1 1,1\n0,0 1,0 2,0\n";
  /// <summary>
  /// Presses at the centre of the default 800x600 screen, drags 200 pixels right, releases, then
  /// gives the tiles 60 frames before the board is read.
  /// </summary>
  private static readonly string[] DragMiddleRight = { "down 400 300", "move 600 300", "up", "wait 60" };

  /// <summary>Builds the scene as the start does, plays its first frame, then the commands.</summary>
  private static Scene Play(bool touch, params string[] commands) {
    var scene = new Scene(touch);
    Engine.PlayFrame();
    Run(scene, commands);
    return scene;
  }

  private static void Run(Scene scene, params string[] commands) {
    foreach (string command in commands) {
      Assert.True(scene.Run(command), command);
    }
  }

  [Fact]
  public void StartShowsTheSolvedTwoByTwoBoard() {
    Scene scene = Play(false);
    // A 60 degree field of view gives a half height of distance times tan 30 degrees, so a camera
    // about 86.603 units back sees exactly 100 units, from -50 to 50.
    Assert.Equal(-50 / Math.Tan(Math.PI / 6), scene.camera.transform.position.z, 3);
    Assert.Equal("Boards/tropical-paradise 2x2 idle\n0,1 1,1\n0,0 1,0\n", scene.Board());
    Assert.Equal(100, scene.Tiles().Count());
    Assert.Equal(4, scene.Tiles().Count(t => t.gameObject.activeSelf));
  }

  [Fact]
  public void DraggingATileSlidesItsRowThenTheGridKnowsTheNewColumn() {
    Scene scene = Play(false, "key LeftAlt");
    Run(scene, DragMiddleRight);
    Assert.Equal(Level0RowDragged, scene.Board());
    // Same press at the middle cell, dragged up instead, so column 1 slides up one with wrap: top
    // to bottom 1,2 0,1 1,0 becomes 0,1 1,0 1,2.
    Run(scene, "down 400 300", "move 400 500", "up", "wait 60");
    Assert.Equal("Boards/yosemite-meadows 3x3 idle\n0,2 0,1 2,2\n2,1 1,0 1,1\n0,0 1,2 2,0\n", scene.Board());
  }

  [Fact]
  public void PressOutsideTheGridStartsNoDrag() {
    // Pixel x 50 lies left of the 3x3 grid, so the press leaves the grid idle and the later move
    // and release change nothing.
    Scene scene = Play(false, "key LeftAlt", "down 50 300");
    Assert.True(scene.grid.IsIdle);
    Run(scene, "move 300 300", "up", "wait 60");
    Assert.Equal(Level0, scene.Board());
  }

  [Fact]
  public void AltStepsThroughTheSixLevelsButNotDuringADrag() {
    Scene scene = Play(false, "key LeftAlt");
    Assert.Equal(Level0, scene.Board());
    // Each of the three keys steps one level forward; six presses from Level0 visit the other five
    // levels and come back, while the starting 2x2 board is not in the cycle.
    var headings = new[] { "Menu", "RightAlt", "LeftAlt", "Menu", "RightAlt", "LeftAlt" }
      .Select(key => { Run(scene, "key " + key); return scene.Board().Split('\n')[0]; });
    Assert.Equal("Boards/tropical-paradise 3x3 idle|Boards/yosemite-meadows 3x4 idle|Boards/tropical-paradise 3x4 idle|"
      + "Boards/yosemite-meadows 5x4 idle|Boards/tropical-paradise 5x4 idle|Boards/yosemite-meadows 3x3 idle", string.Join("|", headings));
    Assert.Equal(Level0, scene.Board());
    // With the button still held the grid is busy, and the Alt press leaves the level unchanged.
    Run(scene, "down 400 300", "key LeftAlt");
    Assert.StartsWith("Boards/yosemite-meadows 3x3 busy", scene.Board());
  }

  [Fact]
  public void EscapeQuitsOnlyWhileIdle() {
    // The held button keeps the first Escape from quitting; only after the release does Escape set
    // Engine.quit.
    Scene scene = Play(false, "down 250 150", "key Escape");
    Assert.False(Engine.quit);
    Run(scene, "up", "key Escape");
    Assert.True(Engine.quit);
  }

  [Fact]
  public void FingerZeroDragsOnAHandheld() {
    // On a handheld Scene.Run feeds the same commands to finger 0, and the same drag must give the
    // same board.
    Scene scene = Play(true, "key LeftAlt");
    Run(scene, DragMiddleRight);
    Assert.Equal(Level0RowDragged, scene.Board());
  }

  [Fact]
  public void GridScaleFitsTheScreenShape() {
    Scene scene = Play(false);
    Assert.Equal(50f, scene.grid.transform.localScale.x); // 100 units high, 2 rows
    Run(scene, "resize 600 800");
    // The view is always 100 units high, so its width is 100 times the aspect: 133 at 800x600,
    // where height limits, and 75 at 600x800, where width does.
    Assert.Equal(37.5f, scene.grid.transform.localScale.x); // 75 units wide, 2 columns
  }

  [Fact]
  public void EachTileShowsItsOwnPieceOfTheLevelsPicture() {
    Scene scene = Play(false, "key LeftAlt");
    foreach (Tile tile in scene.Tiles().Where(t => t.gameObject.activeSelf)) {
      Material material = tile.renderer.material;
      Assert.Equal("Boards/yosemite-meadows", material.mainTexture.name);
      // On the 3x3 level each tile shows a third of the picture both ways, offset by its texture
      // cell over 3, e.g. cell 2,1 starts at 2/3, 1/3.
      Assert.Equal(new Vector2(1f / 3, 1f / 3), material.mainTextureScale);
      Assert.Equal(new Vector2(tile.image.textureCellX / 3f, tile.image.textureCellY / 3f), material.mainTextureOffset);
    }
  }

  [Fact]
  public void WrappedCopyShowsOnlyWhileTheTileIsOverAnEdge() {
    Scene scene = Play(false, "key LeftAlt");
    // The copy belongs to the middle tile; dragging 250 pixels right pushes that tile past the
    // grid's right edge, so the copy must show, and after the release it must hide again.
    GameObject copy = scene.grid.CurrTileAt(1, 1).wrappedCopy.wrappedTile.gameObject;
    Run(scene, "down 400 300", "move 650 300");
    Assert.True(copy.activeSelf);
    Run(scene, "up", "wait 60");
    Assert.False(copy.activeSelf);
  }

  [Fact]
  public void RepeatWrapsIntoTheSpanAndATieGoesVertical() {
    // Integers wrap into [0,4): -1 gives 3 and 9 gives 1. Floats wrap into [1,4), a span of 3: 0.5
    // gives 3.5 and 5.5 gives 2.5.
    Assert.Equal(3, Util.Repeat(-1, 0, 4));
    Assert.Equal(1, Util.Repeat(9, 0, 4));
    Assert.Equal(3.5f, Util.Repeat(0.5f, 1f, 4f));
    Assert.Equal(2.5f, Util.Repeat(5.5f, 1f, 4f));
    // x and y of equal size count as vertical; a vector with no x or y has no direction and
    // throws.
    Assert.Equal(Direction4.Up, Util.ToDirection4(new Vector3(1, 1, 0)));
    Assert.Equal(Direction4.Down, Util.ToDirection4(new Vector3(-1, -1, 0)));
    Assert.Equal(Direction4.Left, Util.ToDirection4(new Vector3(-2, 1, 0)));
    Assert.Throws<ArgumentException>(() => Util.ToDirection4(new Vector3(0, 0, 1)));
  }

  /// <summary>
  /// Counts how many times the mover calls it back, so the test can check for exactly one call.
  /// </summary>
  private sealed class Counter : FunctionVoid<Mover> {
    public int calls;

    public override void apply_void(Mover mover) {
      calls++;
    }
  }

  /// <summary>
  /// A target kind that Mover does not handle, used to make Mover.Update fail its match.
  /// </summary>
  private sealed class Elsewhere : Mover.Target {
  }

  [Fact]
  public void MoverStopAtLandsExactlyOnceStepsOnceOnArrivalAndAnUnknownTargetThrows() {
    Scene scene = Play(false);
    Mover mover = scene.grid.CurrTileAt(0, 0).mover;
    var target = new Vector3(25, 25, 0); // the centre of cell 1,1
    var done = new Counter();
    mover.MoveTo(new Mover.Target.Point(target), Mover.AtTarget.StopAt, new Mover.Step.Lerp(10), Mover.defaultSqrHitRadius, done, null);
    Run(scene, "wait 60");
    Assert.Equal(target, mover.transform.position);
    Assert.Equal(1, done.calls);
    var step = new Counter(); // already within the radius: arrives in one frame, one step
    mover.MoveTo(new Mover.Target.Point(target), Mover.AtTarget.StopAt, new Mover.Step.Lerp(10), Mover.defaultSqrHitRadius, done, step);
    Run(scene, "wait 1");
    Assert.Equal(1, step.calls);
    mover.MoveTo(new Elsewhere(), Mover.AtTarget.StopAt, new Mover.Step.Lerp(10));
    // Update is called directly because a frame played through Engine logs a script's exception
    // instead of passing it on.
    Assert.Throws<MatchFailureException>(() => mover.Update());
  }

  [Fact]
  public void CellsJustOutsideTheGridDoNotExistAndNeighboursWrap() {
    TileGrid grid = Play(false).grid; // 2x2, 50 units a cell, from -50 to 50
    // The 2x2 grid spans -50 to 50 in x, so a point 0.01 past the left edge is outside and one
    // 0.01 inside is in cell column 0.
    Assert.False(grid.CellExists(grid.WorldPointToCell(new Vector3(-50.01f, 0, 0))));
    Assert.True(grid.CellExists(grid.WorldPointToCell(new Vector3(-49.99f, 0, 0))));
    // Right of the last column wraps to column 0, and down from row 0, the bottom row, wraps to
    // row 1.
    Assert.Equal(new IntVector2(0, 1), grid.AdjacentCell(new IntVector2(1, 1), Direction4.Right));
    Assert.Equal(new IntVector2(1, 1), grid.AdjacentCell(new IntVector2(1, 0), Direction4.Down));
  }

  [Fact]
  public void TileWithAnotherTilesImageFailsItsInvariant() {
    TileGrid grid = Play(false).grid;
    Tile tile = grid.CurrTileAt(0, 0);
    // Giving a tile another tile's image breaks its invariant; the stub AssertionException puts
    // the failing source file first in its message.
    tile.image = grid.CurrTileAt(1, 0).image;
    var e = Assert.Throws<AssertionException>(() => tile.Invariant());
    Assert.Contains("Scripts/Tile.n", e.Message);
  }
}
