using UnityEngine;

/// <summary>
/// World extents of the main camera's view, centred on the origin.
/// </summary>
public static class GetScreen
{
    public static float top { get { return Camera.main.orthographicSize; } }
    public static float right { get { return top * Screen.width / Screen.height; } }
    public static float width { get { return right * 2; } }
    public static float height { get { return top * 2; } }
}
