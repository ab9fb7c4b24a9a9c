using UnityEngine;

/// <summary>
/// Something that takes touches; InputManager hands it world points.
/// </summary>
public abstract class InputBase : MonoBehaviour
{
    protected bool focus;

    public abstract bool OnTouchDown(Vector2 point);
    public abstract bool OnTouchUp(Vector2 point);
    public abstract bool OnTouchMove(Vector2 point);
    public abstract bool OnTouchExit(Vector2 point);
}
