/*
 * Places the main camera so that a vertical span of logicalScreenSizeMinor world units, centred on
 * the origin, exactly fills its field of view. While the grid reports idle, Escape quits and Menu
 * or either Alt key advances to the next level.
 */
using UnityEngine;

public class GameSceneGlobal : MonoBehaviour
{
    public TileGrid tileGrid;

    public static readonly float logicalScreenSizeMinor = 100;

    public GUIText debugWatch1;

    public GUIText debugWatch2;

    public void Start()
    {
        float halfSizeMinor = logicalScreenSizeMinor / 2f;
        float halfFov = tileGrid.mainCamera.fieldOfView / 2f;
        // Unity's fieldOfView is vertical, so with a 60 degree view: half is 30 degrees, tan is
        // about 0.577, and 50 / 0.577 puts the camera about 86.6 units back.
        float dist = halfSizeMinor / Mathf.Tan(halfFov * Mathf.Deg2Rad);
        tileGrid.mainCamera.transform.position = new Vector3(0, 0, -dist);
    }

    public void Update()
    {
        if (tileGrid.IsIdle)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }

        if (tileGrid.IsIdle)
        {
            if (Input.GetKeyDown(KeyCode.Menu)
                || Input.GetKeyDown(KeyCode.LeftAlt)
                || Input.GetKeyDown(KeyCode.RightAlt))
            {
                tileGrid.NextLevel();
            }
        }
    }
}
