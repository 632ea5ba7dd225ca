using UnityEngine;

/// <summary>
/// The GUI code is laid out on an 800x480 screen; these scale a length from it to the real screen.
/// </summary>
public class Utils
{
    public static float getX(float x)
    {
        return x * Screen.width / 800;
    }

    public static float getY(float y)
    {
        return y * Screen.height / 480;
    }
}
