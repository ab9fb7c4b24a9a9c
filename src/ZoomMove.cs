/*
 * Lets the player drag the zoom object around the screen and turns a short, still tap into a zoom.
 * Each OnTouchMove shifts the object by the finger's change since the last event and clamps it to
 * the screen bounds. OnTouchUp then checks whether the touch was a tap and, if so, drives
 * ZoomClick on the same object.
 */
using UnityEngine;

public delegate void Callback();

public class ZoomMove : InputBase
{
    Vector2 StartPos;
    Vector2 LastPos;
    Vector2 NewPos;
    Vector2 DiffPos;
    /// <summary>
    /// Sums Time.deltaTime only inside OnTouchMove, so time with no move events does not count
    /// toward the tap limit.
    /// </summary>
    float curr_time_touch = 0;

    public override bool OnTouchDown (Vector2 point)
    {
        focus = true;
        InputManager.Instance.SetFocus(GetComponent<InputBase>());

		curr_time_touch = 0f;

        StartPos = point;
        LastPos = point;

        return false;
    }

    public override bool OnTouchUp (Vector2 point)
    {
        if (focus)
        {
            focus = false;

            float offsetmargin = 0.05f; // бывала проблема с отскоком

            InputManager.Instance.RemoveFocus(GetComponent<InputBase>());

			// A tap counts only when the game is not paused, accumulated move time is under 0.5 s,
			// and the finger ended within 0.05 of where it started on each axis.
			if (curr_time_touch < 0.5f && PlaygroundController.Instance.IsPause == 0
                && System.Math.Abs(StartPos.x - point.x) < offsetmargin && System.Math.Abs(StartPos.y - point.y) < offsetmargin)
            {
                // OnTouchDown must come first, because ZoomClick.OnTouchUp acts only when focus is
                // set.
                PlaygroundController.Instance.zoomgroup[0].GetComponent <ZoomClick>().OnTouchDown(new Vector2(PlaygroundController.Instance.zoomgroup[0].transform.position.x,
                                         PlaygroundController.Instance.zoomgroup[0].transform.position.y));
                
				PlaygroundController.Instance.zoomgroup[0].GetComponent<ZoomClick>().OnTouchUp(new Vector2(PlaygroundController.Instance.zoomgroup[0].transform.position.x,
                                         PlaygroundController.Instance.zoomgroup[0].transform.position.y));
			}
        }
        return false;
    }

    public override bool OnTouchMove (Vector2 point)
    {
        if (focus)
        {
			curr_time_touch += Time.deltaTime;

            NewPos = point;

            // LastPos advances every event, so each move applies only the new delta, not the total
            // drag.
            DiffPos = NewPos - LastPos;
            LastPos = NewPos;

            Vector3 newzoompos = Vector3.zero;
            // The x range is asymmetric. With screenmaxpos.x = 3 it is [-1.68, 3], while y is
            // [-screenmaxpos.y, screenmaxpos.y].
            newzoompos.x = Mathf.Clamp(PlaygroundController.Instance.zoomgroup[0].transform.position.x + DiffPos.x,
                                                1.32f - PlaygroundController.Instance.screenmaxpos.x , 
                                                PlaygroundController.Instance.screenmaxpos.x);
            
			newzoompos.y = Mathf.Clamp(PlaygroundController.Instance.zoomgroup[0].transform.position.y + DiffPos.y, 
                                                -PlaygroundController.Instance.screenmaxpos.y,
                                                PlaygroundController.Instance.screenmaxpos.y);

            newzoompos.z = PlaygroundController.Instance.zoomgroup[0].transform.position.z;

            PlaygroundController.Instance.zoomgroup[0].transform.position = newzoompos;
        }

        return false;

    }

    public override bool OnTouchExit (Vector2 point)
    {
		if (focus) {
			focus = false;
            InputManager.Instance.RemoveFocus(GetComponent<InputBase>());
		}

        return false;
    }
}
