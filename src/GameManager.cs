using UnityEngine;

/// <summary>
/// The start: holds one layout per scene and opens one at a time, beginning with the splash.
/// </summary>
public class GameManager : MonoBehaviour
{
    public enum Scenes { Splash, Menu, SCTypeGame, SCSelectLvl, Playground }

    public static GameManager Instance;
    /// <summary>
    /// Indexed by Scenes; all are active when the scene loads, so every controller's Awake has run
    /// before Start hides them.
    /// </summary>
    public GameObject[] layouts;
    Scenes current;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        for (int i = 0; i < layouts.Length; i++)
            layouts[i].SetActive(false);
        current = Scenes.Splash;
        layouts[(int)current].SetActive(true);
        Controller(current).Init();
    }

    /// <summary>
    /// The menu layout has no controller.
    /// </summary>
    BaseController Controller(Scenes s)
    {
        return layouts[(int)s].GetComponent<BaseController>();
    }

    public void LayoutTransition(Scenes s)
    {
        BaseController c = Controller(current);
        if (c != null)
            c.Release();
        layouts[(int)current].SetActive(false);
        current = s;
        layouts[(int)current].SetActive(true);
        c = Controller(current);
        if (c != null)
            c.Init();
    }

    void Update()
    {
        BaseController c = Controller(current);
        if (c != null)
            c.Process();
    }
}
