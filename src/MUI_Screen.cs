/*
 * Static properties that return Unity's current screen width and height in pixels.
 */
using UnityEngine;

public class MUI_Screen
{
    public static int width
    {
        get
        {
            return Screen.width;
        }
    }

    public static int height
    {
        get
        {
            return Screen.height;
        }
    }

    protected static bool wasLandscape = false;
}
