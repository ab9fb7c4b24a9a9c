using UnityEngine;

/// <summary>
/// Reads the mouse: a press goes to the InputBase under it, moves and the release to the one that
/// took focus, and OnTouchExit once the point leaves its collider.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static InputManager Instance;
    InputBase focused;

    void Awake()
    {
        Instance = this;
    }

    public void SetFocus(InputBase input)
    {
        focused = input;
    }

    public void RemoveFocus(InputBase input)
    {
        if (focused == input)
            focused = null;
    }

    void Update()
    {
        Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            Collider2D hit = Physics2D.OverlapPoint(point);
            if (hit != null && hit.GetComponent<InputBase>() != null)
                hit.GetComponent<InputBase>().OnTouchDown(point);
        }
        else if (focused != null)
        {
            if (Input.GetMouseButtonUp(0))
                focused.OnTouchUp(point);
            else if (!focused.GetComponent<Collider2D>().OverlapPoint(point))
                focused.OnTouchExit(point);
            else
                focused.OnTouchMove(point);
        }
    }
}
