using UnityEngine;

/// <summary>
/// Transform extensions
/// </summary>
public static class TransformExtension
{
    public static void SetLocalPosX(this Transform t, float x)
    {
        Vector3 pos = t.localPosition;
        pos.x = x;
        t.localPosition = pos;
    }

    public static void SetLocalPosY(this Transform t, float y)
    {
        Vector3 pos = t.localPosition;
        pos.y = y;
        t.localPosition = pos;
    }
}
