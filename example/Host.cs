// The host: does for the game's scripts what Unity does. It builds the one scene in code (blank
// placeholders for the art), steps frames of 1/64 s and reads typed commands:
// wait S, tap X Y, drag X1 Y1 X2 Y2 (world units), show, quit.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// 1/64 is a power of two, so a float holds it exactly: half a second is exactly 32 frames, and
    /// frame times add up without drift.
    /// </summary>
    public const float Frame = 1f / 64;
    /// <summary>
    /// Set by Build; Show reads its layouts to find which screen is open.
    /// </summary>
    static GameManager manager;

    public static void Main(string[] args)
    {
        // Progress files go under the folder named by the first argument, or under save in the
        // working folder.
        Build(args.Length > 0 ? args[0] : "save");
        string line;
        // Reading stops at the end of input or at a line that reads quit once trimmed; every other
        // line's output is printed.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(Run(line));
    }

    /// <summary>
    /// The position is set before the parent, and SetParent keeps the world position, so x, y and z
    /// are world coordinates whatever the parent's place.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y, float z = 0)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        if (parent != null)
            go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Buttons sit at z -2, so Physics2D.OverlapPoint, which picks the collider with the lowest z,
    /// gives them a press ahead of the lens at -1 and the level background at 0. A tap must land
    /// within 0.6 across and 0.4 up or down of the button's point.
    /// </summary>
    static GameObject Button(string name, Transform parent, float x, float y, GameButton.Actions action, int value = 0)
    {
        GameObject go = Make(name, parent, x, y, -2);
        go.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.8f);
        GameButton b = go.AddComponent<GameButton>();
        b.action = action;
        b.value = value;
        return go;
    }

    static GameObject Label(string name, Transform parent, float x, float y, string text = "")
    {
        GameObject go = Make(name, parent, x, y, -2);
        go.AddComponent<Text>().text = text;
        return go;
    }

    /// <summary>
    /// A new scene whose progress files go to dataPath; the first frame opens the splash.
    /// </summary>
    public static void Build(string dataPath)
    {
        // Clearing first lets Build run again on a blank scene, with objects, coroutines, tweens,
        // PlayerPrefs, the mouse and the main camera all reset.
        Engine.Clear();
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        // This camera is made before any other, so it becomes Camera.main. With size 4 on a 1280
        // by 800 screen, the view spans y -4 to 4 and x -6.4 to 6.4.
        GameObject cam = Make("Main Camera", null, 0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 4;
        GameObject root = Make("GameManager", null, 0, 0);
        // AddComponent runs Awake at once on an active object, so GameManager.Instance and
        // InputManager.Instance are set as these lines run.
        manager = root.AddComponent<GameManager>();
        root.AddComponent<InputManager>();

        GameObject splash = Make("Splash", null, 0, 0);
        splash.AddComponent<SplashController>();
        GameObject menu = Make("Menu", null, 0, 0);
        Button("Play", menu.transform, 0, 0, GameButton.Actions.Play);

        GameObject type = Make("SCTypeGame", null, 0, 0);
        SCTypeGame tg = type.AddComponent<SCTypeGame>();
        tg.SCTSource = type.AddComponent<AudioSource>();
        tg.SCTAClip = new AudioClip();
        Button("Mode 0", type.transform, -2, 0, GameButton.Actions.Mode, 0);
        Button("Mode 1", type.transform, 2, 0, GameButton.Actions.Mode, 1);

        GameObject select = Make("SCSelectLvl", null, 0, 0);
        SCSelectLvl sl = select.AddComponent<SCSelectLvl>();
        sl.SCSSource = select.AddComponent<AudioSource>();
        sl.SCSAClip = new AudioClip();
        sl.LevelGroup = new GameObject[15];
        sl.LevelLock = new GameObject[15];
        // The level buttons form a grid of five across and three down. Button i sits at x = -4 +
        // 2·(i mod 5) and y = 2 - 2·(i div 5), so i = 7 (Level 8) sits at 0, 0. Their colliders
        // start disabled, so Show lists none of them and a tap there finds no button.
        for (int i = 0; i < 15; i++)
        {
            sl.LevelGroup[i] = Button("Level " + (i + 1), select.transform, -4 + 2 * (i % 5), 2 - 2 * (i / 5), GameButton.Actions.Level, i + 1);
            sl.LevelGroup[i].GetComponent<Collider2D>().enabled = false;
            sl.LevelLock[i] = Make("Lock", sl.LevelGroup[i].transform, 0, 0);
        }

        GameObject play = Make("Playground", null, 0, 0);
        PlaygroundController pg = play.AddComponent<PlaygroundController>();
        Transform pt = play.transform;
        pg.PGSource = play.AddComponent<AudioSource>();
        pg.PGAClip = new AudioClip();
        pg.PGZAclip = new AudioClip();
        pg.Maincam = cam;
        pg.levelgroup = new GameObject[] { Make("Levels", pt, 0, 0), null };
        GameObject hint = Button("Hint", pt, -5.74f, -2.5f, GameButton.Actions.Hint);
        hint.AddComponent<Image>();
        // Show relies on this order: index 5 is the hint marker. The marker and the spinner start
        // at y 8, above the view's top at 4, so Show leaves them out until they move into view.
        pg.menulinegroup = new GameObject[] { Label("Level", pt, -5.74f, 3.8f), Label("Time", pt, -5.74f, -3.8f), Label("Best", pt, 5, -3.8f),
            Button("Menu", pt, -5.74f, -3.4f, GameButton.Actions.Menu), hint, Make("Marker", pt, 0, 8), Make("Spin", pt, 0, 8), Label("Score", pt, 5, -3.5f) };

        // The panel starts at y 8, out of view, and so do its buttons at y 6 and its labels at y 8
        // to 9, until the panel or the camera moves. Buttons made under it still get world z -2,
        // since Make sets world positions.
        GameObject panel = Make("Panel", pt, 0, 8, -3);
        GameObject end = Make("End", panel.transform, 0, 8);
        GameObject pause = Make("Pause", panel.transform, 0, 8);
        Button("Difficulty", pause.transform, 0, 9, GameButton.Actions.Difficulty);
        pg.menugroup = new GameObject[] { panel, end, Label("Tally", end.transform, 0, 9), pause,
            Button("Level select", panel.transform, -2, 6, GameButton.Actions.LevelSelect),
            Button("Play again", panel.transform, 0, 6, GameButton.Actions.PlayAgain),
            Button("Next level", panel.transform, 2, 6, GameButton.Actions.NextLevel),
            Label("Difficulty", pause.transform, -1, 8, "hard"), Label("Difficulty", pause.transform, 1, 8, "easy"),
            Label("Check", pause.transform, 1, 8.5f, "easy"), Label("Check", pause.transform, -1, 8.5f, "hard") };
        // Indices 4 to 6 are Level select, Play again and Next level; they take no taps until
        // their colliders are enabled again.
        for (int i = 4; i <= 6; i++)
            pg.menugroup[i].GetComponent<Collider2D>().enabled = false;

        // At z -1, the lens lies above the level background and below every button for
        // OverlapPoint.
        GameObject lens = Make("Lens", pt, 0, 0, -1);
        lens.AddComponent<SpriteRenderer>();
        lens.AddComponent<BoxCollider2D>();
        lens.AddComponent<ZoomClick>();
        GameObject magnifier = Make("Magnifier", lens.transform, 0, 0, -1);
        // Made after the main camera, so it never becomes Camera.main.
        magnifier.AddComponent<Camera>().rect = new Rect(0, 0, 0.2f, 0.32f);
        GameObject mask = Make("Mask", lens.transform, 0, 0, -1);
        mask.AddComponent<SpriteRenderer>().materials = new[] { new Material(), new Material() };
        mask.AddComponent<SetRenderQueue>();
        pg.zoomgroup = new GameObject[] { lens, magnifier, mask, Make("Overlay", pt, 0, 0, -1), Make("Flashlight", lens.transform, 0, 0, -1) };

        // One set of fifteen prefabs for each m. Within a set, the prefab at n is named Level n+1.
        pg.lvlsprefab = new PlaygroundController.myprefab[2];
        for (int m = 0; m < 2; m++)
        {
            pg.lvlsprefab[m].levelsprefab = new GameObject[15];
            for (int n = 0; n < 15; n++)
            {
                GameObject prefab = new GameObject("Level " + (n + 1));
                // Deactivated before any component is added, so no LevelContainer on a prefab runs
                // Awake and takes LevelContainer.Instance. The prefabs are scene roots, but they
                // neither update nor catch taps.
                prefab.SetActive(false);
                LevelContainer lc = prefab.AddComponent<LevelContainer>();
                lc.Sobj = new GameObject[10];
                lc.Bobj = new GameObject[10];
                for (int i = 0; i < 10; i++)
                {
                    // The icons run down the left strip from y 3.5 in steps of 0.55, so icon 9
                    // sits at y -1.45.
                    lc.Sobj[i] = Make("Icon " + i, prefab.transform, -5.74f, 3.5f - 0.55f * i, -0.5f);
                    // Targets form two rows of five, at x -3.4, -1.4, 0.6, 2.6 and 4.6 and y 1.5
                    // or -1.5. Each row moves up 0.1 per n and down 1 per m. For m = 1, n = 2,
                    // target 6 lands at -1.4, -2.3.
                    lc.Bobj[i] = Make("Target " + i, prefab.transform, -3.4f + 2 * (i % 5), (i < 5 ? 1.5f : -1.5f) + 0.1f * n - m);
                }
                GameObject fon = Make("LevelFon", prefab.transform, 0, 0);
                fon.AddComponent<BoxCollider2D>();
                fon.AddComponent<ZoomMove>();
                pg.lvlsprefab[m].levelsprefab[n] = prefab;
            }
        }
        // The order must match GameManager.Scenes, which indexes this array. Every layout is still
        // active here; GameManager's Start on the first frame hides all but the splash.
        manager.layouts = new GameObject[] { splash, menu, type, select, play };
    }

    /// <summary>
    /// Inverts the main camera's ScreenToWorldPoint. With the camera at 0, 0, size 4 and a 1280 by
    /// 800 screen, world 0, 0 maps to 640, 400 and world -6.4, 4 maps to 0, 800.
    /// </summary>
    static Vector2 ToScreen(float x, float y)
    {
        Camera cam = Camera.main;
        float top = cam.orthographicSize, right = top * Screen.width / Screen.height;
        return new Vector2((x - cam.transform.position.x + right) / (2 * right) * Screen.width,
                           (y - cam.transform.position.y + top) / (2 * top) * Screen.height);
    }

    /// <summary>
    /// Rounds to whole frames: 0.1 s is 6.4 frames and runs 6. Anything under half a frame, or
    /// negative, runs none.
    /// </summary>
    public static void Wait(float seconds)
    {
        for (int i = (int)Math.Round(seconds / Frame); i > 0; i--)
            Engine.Step(Frame);
    }

    /// <summary>
    /// Each mouse sample costs one frame. The engine spots a press or a release by comparing this
    /// frame's button state with the previous frame's.
    /// </summary>
    static void Mouse(float x, float y, bool pressed)
    {
        Engine.SetMouse(ToScreen(x, y), pressed);
        Engine.Step(Frame);
    }

    /// <summary>
    /// At most two decimals in the invariant culture: 3.456 prints 3.46, and 2 prints 2.
    /// </summary>
    static string F(float v)
    {
        return v.ToString("0.##", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Runs one typed command; returns what it prints.
    /// </summary>
    public static string Run(string line)
    {
        // An empty or blank line gives no words and returns nothing.
        string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        var a = new float[w.Length];
        // An argument that fails to parse becomes 0; a[0], the command word's slot, stays 0.
        for (int i = 1; i < w.Length; i++)
            float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out a[i]);
        // A known command with the wrong number of words falls through to the help text.
        if (w.Length == 2 && w[0] == "wait")
            Wait(a[1]);
        else if (w.Length == 3 && w[0] == "tap")
        {
            // A press frame, then a release frame at the same point: the press reaches the object
            // under it, and the release reaches the one that took focus.
            Mouse(a[1], a[2], true);
            Mouse(a[1], a[2], false);
        }
        else if (w.Length == 5 && w[0] == "drag")
        {
            // Nine pressed frames go from start to end in equal eighths, the first being the
            // press, then a release frame at the end. For example, drag 0 0 4 2 moves 0.5 across
            // and 0.25 up per frame.
            for (int k = 0; k <= 8; k++)
                Mouse(a[1] + (a[3] - a[1]) * k / 8, a[2] + (a[4] - a[2]) * k / 8, true);
            Mouse(a[3], a[4], false);
        }
        else if (w.Length == 1 && w[0] == "show")
            return Show();
        else if (w.Length > 0)
            return "commands: wait S, tap X Y, drag X1 Y1 X2 Y2, show, quit\n";
        return "";
    }

    static bool OnScreen(Transform t)
    {
        // Judged by the object's centre, with the screen edges counting as on screen.
        Vector2 p = ToScreen(t.position.x, t.position.y);
        return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
    }

    static string Show()
    {
        var s = new StringBuilder();
        // Takes the first active layout in Scenes order. Before the first frame all layouts are
        // still active, so this reports the splash.
        GameObject open = Array.Find(manager.layouts, l => l.activeSelf);
        s.Append("layout " + open.name + "\n");
        // GetComponentsInChildren skips inactive objects, so only texts of shown objects are
        // listed.
        foreach (Text t in open.GetComponentsInChildren<Text>())
            if (OnScreen(t.transform))
                s.Append("text " + t.gameObject.name + ": " + t.text + "\n");
        foreach (GameButton b in open.GetComponentsInChildren<GameButton>())
            if (b.GetComponent<Collider2D>().enabled && OnScreen(b.transform))
                s.Append("button " + b.gameObject.name + " at " + F(b.transform.position.x) + " " + F(b.transform.position.y) + "\n");
        if (open.name == "Playground")
        {
            // LevelContainer.Instance is the container that last ran Awake. A target is listed
            // while its icon is still shown, that is, until it is found.
            LevelContainer lc = LevelContainer.Instance;
            for (int i = 0; i < 10; i++)
                if (lc.Sobj[i].activeSelf)
                    s.Append("target " + i + " at " + F(lc.Bobj[i].transform.position.x) + " " + F(lc.Bobj[i].transform.position.y) + "\n");
            Transform marker = PlaygroundController.Instance.menulinegroup[5].transform;
            if (OnScreen(marker))
                s.Append("hint at " + F(marker.position.x) + " " + F(marker.position.y) + "\n");
            Vector3 lens = PlaygroundController.Instance.zoomgroup[0].transform.position;
            s.Append("lens at " + F(lens.x) + " " + F(lens.y) + "\n");
        }
        Transform cam = Camera.main.transform;
        s.Append("camera at " + F(cam.position.x) + " " + F(cam.position.y) + " size " + F(Camera.main.orthographicSize) + "\n");
        return s.ToString();
    }
}
