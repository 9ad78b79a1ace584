/*
 * Shows one tile's slice of the board picture. Init, called from Tile.Init, records the home cell,
 * maps the texture to that cell's fraction of the image, loads the texture named by the grid's
 * imageName, and moves the tile to the centre of its home cell. Invariant requires the home cell
 * to lie within the grid's current size.
 */
using Nemerle.Core;
using UnityEngine;

/// <remarks>Invariant, checked by Invariant():
///    tile != null;
///    tile.image == this;
///    tile.grid != null;
///    tile.grid.cellsX > 0;
///    tile.grid.cellsY > 0;
///    textureCellX >= 0;
///    textureCellY >= 0;
///    textureCellX < tile.grid.cellsX;
///    textureCellY < tile.grid.cellsY;</remarks>
public class TileImage : MonoBehaviour
{
    private static void Assert(bool condition, int line, string expression)
    {
        if (!condition)
        {
            throw new AssertionException("Scripts/TileImage.n", line, expression, "");
        }
    }

    public void Invariant()
    {
        Assert(tile != null, 15, "tile != null");
        Assert(tile.image == this, 16, "tile.image == this");

        Assert(tile.grid != null, 18, "tile.grid != null");
        Assert(tile.grid.cellsX > 0, 19, "tile.grid.cellsX > 0");
        Assert(tile.grid.cellsY > 0, 20, "tile.grid.cellsY > 0");

        Assert(textureCellX >= 0, 22, "textureCellX >= 0");
        Assert(textureCellY >= 0, 23, "textureCellY >= 0");
        Assert(textureCellX < tile.grid.cellsX, 24, "textureCellX < tile.grid.cellsX");
        Assert(textureCellY < tile.grid.cellsY, 25, "textureCellY < tile.grid.cellsY");
    }

    public Tile tile;

    public void Start()
    {
        Invariant();
    }

    public void Init(int textureCellX, int textureCellY)
    {
        this.textureCellX = textureCellX;
        this.textureCellY = textureCellY;
        CommitSettings();
        ResetPosition();
    }

    public void CommitSettings()
    {
        Invariant();
        // For a 3x4 board and cell (1, 2), the scale is (1/3, 1/4) and the offset is (0.333, 0.5).
        // UV v runs upward, matching cell y increasing upward.
        renderer.material.mainTextureScale =
            new Vector2(1f / tile.grid.cellsX, 1f / tile.grid.cellsY);
        float u = (float)textureCellX / (float)tile.grid.cellsX;
        float v = (float)textureCellY / (float)tile.grid.cellsY;
        renderer.material.mainTextureOffset = new Vector2(u, v);
        // Reloaded on every commit, so a level's imageName change shows up in each tile.
        renderer.material.mainTexture = (Texture)Resources.Load(tile.grid.imageName);
    }

    /// <summary>
    /// Places the tile at its home cell, which is where it belongs in the solved layout.
    /// </summary>
    public void ResetPosition()
    {
        transform.localPosition =
            tile.grid.CellToTileLocalPoint(new IntVector2(textureCellX, textureCellY));
    }

    /// <summary>
    /// Home cell of this tile's image slice, set by Init.
    /// </summary>
    public int textureCellX = 0;

    public int textureCellY = 0;
}
