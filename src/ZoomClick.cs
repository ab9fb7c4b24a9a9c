/*
 * Zooms the main camera onto the draggable zoom object when it is tapped, then back out.
 * OnTouchDown takes input focus and OnTouchUp, only if focus is still held, computes the camera
 * target and starts MainCamZoomIn. While the camera is zoomed, the "LevelFon" collider and the
 * zoom object are disabled. MainCamZoomIn asks LevelContainer to check objects against the zoom
 * object, then chains MainCamZoomOut, which restores everything after the camera returns.
 */
using UnityEngine;
using DG.Tweening;

public class ZoomClick : InputBase
{
    static TweenCallback ac;

    /// <summary>
    /// Tweens the camera to orthographic size 1 at maincampos over 0.4 s, keeping its z so the view
    /// depth is unchanged.
    /// </summary>
    protected void MainCamZoomIn (Vector2 maincampos)
    {
        // The background collider and the zoom object are switched off first so neither can catch
        // another touch while the zoom runs.
        PlaygroundController.Instance.levelgroup [1].transform.FindChild ("LevelFon").GetComponent<Collider2D>().enabled = false;
        PlaygroundController.Instance.zoomgroup[0].GetComponent<Collider2D>().enabled = false;
        PlaygroundController.Instance.zoomgroup[0].SetActive(false);

        Sequence seq = DOTween.Sequence();
        seq.Append(PlaygroundController.Instance.Maincam.GetComponent<Camera>().DOOrthoSize(1f, 0.4f));
        seq.Join(PlaygroundController.Instance.Maincam.transform.DOMove(new Vector3(maincampos.x, maincampos.y, PlaygroundController.Instance.Maincam.transform.position.z), 0.4f, false));

        // Fires 0.6 s after the 0.4 s zoom starts, so the close view holds briefly before the
        // check. The true argument makes the delay ignore Time.timeScale.
        DOVirtual.DelayedCall(0.6f, ()=>{
			LevelContainer.Instance.CheckObjects(PlaygroundController.Instance.zoomgroup[0]);
            MainCamZoomOut (maincampos);
        }, true);
    }
	
    /// <summary>
    /// Returns the camera to size 4 centred on the world origin.
    /// </summary>
    protected void MainCamZoomOut(Vector2 maincampos)
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(PlaygroundController.Instance.Maincam.GetComponent<Camera>().DOOrthoSize(4f, 0.4f).SetDelay(0.3f));
        seq.Join(PlaygroundController.Instance.Maincam.transform.DOMove(new Vector3(0f, 0f, PlaygroundController.Instance.Maincam.transform.position.z), 0.4f, false));

        // Waits 0.7 s, independent of timeScale, before re-enabling what MainCamZoomIn disabled,
        // so input comes back only after the zoom-out has had time to finish.
        DOVirtual.DelayedCall(0.7f, ()=>{
            PlaygroundController.Instance.levelgroup [1].transform.FindChild ("LevelFon").GetComponent<Collider2D>().enabled = true;
            PlaygroundController.Instance.zoomgroup[0].SetActive(true);
            PlaygroundController.Instance.zoomgroup[0].GetComponent<Collider2D>().enabled = true;
        }, true);
    }

	public override bool OnTouchDown (Vector2 point)
	{
        focus = true;
        InputManager.Instance.SetFocus(GetComponent<InputBase>());

		return false;
	}

	public override bool OnTouchUp (Vector2 point)
	{
		// Without focus from a prior OnTouchDown on this object, a release does nothing.
		if (focus) {
			focus = false;
            InputManager.Instance.RemoveFocus(GetComponent<InputBase>());

            // The target is three quarters of the way from the origin to the zoom object. For
            // example, the object at (2, -1.2) gives (1.5, -0.9).
            Vector2 maincampos = new Vector2(PlaygroundController.Instance.zoomgroup[0].transform.position.x -
                                             PlaygroundController.Instance.zoomgroup[0].transform.position.x / 4f,
                                             PlaygroundController.Instance.zoomgroup[0].transform.position.y -
                                             PlaygroundController.Instance.zoomgroup[0].transform.position.y / 4f);

			MainCamZoomIn (maincampos);
        }

		return false;
	}

	public override bool OnTouchMove (Vector2 point)
	{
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
