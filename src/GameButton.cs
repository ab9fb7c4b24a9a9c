/*
 * Carries one of nine actions, run when a press that began on the button also ends on it. Screen
 * changes go through GameManager.LayoutTransition; the other actions set fields or call methods on
 * PlaygroundController. InputManager sends a new press to the collider under the pointer. The
 * button then takes focus, so the later moves, the release or the exit come to it, and leaving its
 * collider drops focus without acting.
 */
using UnityEngine;

/// <summary>
/// A button on any screen; acts on release, like ZoomClick, and only when the press began on it.
/// </summary>
public class GameButton : InputBase
{
    public enum Actions { Play, Mode, Level, Menu, Hint, LevelSelect, PlayAgain, NextLevel, Difficulty }

    public Actions action;
    /// <summary>
    /// The game mode for Mode, the level number for Level.
    /// </summary>
    public int value;

    public override bool OnTouchDown(Vector2 point)
    {
        focus = true;
        InputManager.Instance.SetFocus(GetComponent<InputBase>());
        // InputManager ignores these return values.
        return false;
    }

    public override bool OnTouchUp(Vector2 point)
    {
        if (focus)
        {
            focus = false;
            InputManager.Instance.RemoveFocus(GetComponent<InputBase>());
            Act();
        }
        return false;
    }

    public override bool OnTouchMove(Vector2 point)
    {
        return false;
    }

    /// <summary>
    /// Dragging off the collider cancels: focus goes, so the later release reaches no one.
    /// </summary>
    public override bool OnTouchExit(Vector2 point)
    {
        if (focus)
        {
            focus = false;
            InputManager.Instance.RemoveFocus(GetComponent<InputBase>());
        }
        return false;
    }

    void Act()
    {
        PlaygroundController pg = PlaygroundController.Instance;
        switch (action)
        {
            case Actions.Play:
                GameManager.Instance.LayoutTransition(GameManager.Scenes.SCTypeGame);
                break;
            case Actions.Mode:
                // value is the mode, 0 or 1 from the host's buttons; Level below takes 1 to 15.
                pg.MyTypeGame = value;
                GameManager.Instance.LayoutTransition(GameManager.Scenes.SCSelectLvl);
                break;
            case Actions.Level:
                pg.LevelChoice = value;
                GameManager.Instance.LayoutTransition(GameManager.Scenes.Playground);
                break;
            case Actions.Menu:
                // Toggles: shows the menu while IsPause is 0, else hides it.
                if (pg.IsPause == 0)
                    pg.ShowMenu();
                else
                    pg.HideMenu();
                break;
            case Actions.Hint:
                pg.PressHelpBtn();
                break;
            case Actions.LevelSelect:
                GameManager.Instance.LayoutTransition(GameManager.Scenes.SCSelectLvl);
                break;
            case Actions.PlayAgain:
                GameManager.Instance.LayoutTransition(GameManager.Scenes.Playground);
                break;
            case Actions.NextLevel:
                pg.StartNextLevel();
                break;
            case Actions.Difficulty:
                // Flips the saved difficulty, then reads it back and shows it.
                PlayerPrefs.SetInt("difflevel", pg.IsDiffLvl() ? 1 : 0);
                pg.IsDiffLvl();
                pg.SetDiffLevel();
                break;
        }
    }
}
