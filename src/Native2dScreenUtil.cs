using UnityEngine;

/// <summary>
/// Screen size in world units, from the main orthographic camera
/// </summary>
public static class Native2dScreenUtil
{
    public static float GetScreenHeight()
    {
        return Camera.main.orthographicSize * 2;
    }

    public static float GetScreenWidth()
    {
        return GetScreenHeight() * Screen.width / Screen.height;
    }
}
