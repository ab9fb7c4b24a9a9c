/*
 * Drives a single level screen. Init caches the screen extents, places the zoom window, resets
 * timer and score, instantiates the chosen level prefab and moves some of its ten objects to
 * random spots. Each Process call then moves the zoom camera after its target, advances the timer
 * and score, and refills the hint button. Pausing is shared through IsPause: ShowMenu, HideMenu
 * and StartEndLevel set it, and TimeIncrease and CheckHelpBtn obey it. On finishing, StartEndLevel
 * turns the elapsed seconds into bonus score, writes best time, best score and unlocks into
 * SCSelectLvl's progress list, and saves it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class PlaygroundController : BaseController
{

    /// <summary>
    /// Holds the level prefabs of one game type: lvlsprefab is indexed by MyTypeGame, and
    /// levelsprefab by LevelChoice - 1.
    /// </summary>
    [Serializable]
    public struct myprefab
    {
        public GameObject[] levelsprefab;
    }

    /// <summary>
    /// Set in Awake; SCSelectLvl reads MyTypeGame through it to build its progress file name.
    /// </summary>
    public static PlaygroundController Instance;
    public int MyTypeGame;
    /// <summary>
    /// A 1-based level number: LevelProgress[LevelChoice - 1] is this level's entry and
    /// LevelProgress[LevelChoice] is the next one.
    /// </summary>
    public int LevelChoice;
    public int DifficultyLevel;
    /// <summary>
    /// TimeIncrease stops the clock and the score count once this reaches 10.
    /// </summary>
    public int LastFindObj;
    public int CurrentScore;
    /// <summary>
    /// It is 0 while play runs and 1 while the menu or end panel is up, which freezes the timer and
    /// the hint refill.
    /// </summary>
    public int IsPause;
    public int LastOpenLevel;
    /// <summary>
    /// The score already shown in the top bar; UpdateScore animates only the numbers above it.
    /// </summary>
    int LastScore;
    /// <summary>
    /// Seconds of hint refill elapsed; once it passes hint_fill_time the help button becomes
    /// pressable.
    /// </summary>
    private float hint_curr_time;
    private float hint_fill_time = 10.0f;
    public Vector2 screenmaxpos;
    private Vector2 newrect;
    private Vector2 maxxycam;
    private Vector2 maskxypos;
    private Vector2 screenmaxwh;
    /// <summary>
    /// A world-space corner of the banner area, found in RozrCoords by subtracting the banner's
    /// share of the screen from screenmaxpos; CheckNewPos keeps objects out of the region above and
    /// to the right of it.
    /// </summary>
    private Vector2 myadmobpos;
    /// <summary>
    /// mycurrenttime is the total level time in seconds; mytime only counts up to the next
    /// one-second label refresh.
    /// </summary>
    public float mycurrenttime;
    private float mytime;
    public myprefab[] lvlsprefab;
    public GameObject[] menugroup;
    public GameObject[] zoomgroup;
    public GameObject[] menulinegroup;
    public GameObject[] levelgroup;
    public AudioSource PGSource;
    public AudioClip PGAClip;
    public AudioClip PGZAclip;
    public GameObject Maincam;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Drains the hint fill over 0.3 s and only then zeroes hint_curr_time, so CheckHelpBtn
    /// restarts the refill and turns the button off. It also spins menulinegroup[5] for 3 s over
    /// the Bobj that matches the first active Sobj, then parks it at y = 8, the same spot
    /// AllOnStart uses.
    /// </summary>
    public void PressHelpBtn()
    {
        menulinegroup[4].GetComponent<UnityEngine.UI.Image>().DOFillAmount(0.0f, 0.3f).OnComplete(() =>
        {
            hint_curr_time = 0.0f;
        });

        int k = -1;
        for (int i = 0; i < 10 && k < 0; i++)
            if (LevelContainer.Instance.Sobj[i].activeSelf)
                k = i;
        // k stays -1 when none of the ten Sobj are active, and then no marker is shown.
        if (k >= 0)
        {
            menulinegroup[5].transform.position = new Vector3(LevelContainer.Instance.Bobj[k].transform.position.x, LevelContainer.Instance.Bobj[k].transform.position.y, menulinegroup[5].transform.position.z);
            menulinegroup[5].transform.DORotate(new Vector3(0, 0, -1000), 3.0f, RotateMode.Fast).SetEase(Ease.Linear).OnComplete(() =>
            {
                menulinegroup[5].transform.position = new Vector3(0, 8, menulinegroup[5].transform.position.z);
            });
        }
    }

    /// <summary>
    /// While unpaused, keeps the help collider off and grows the fill from 0 to 1 over
    /// hint_fill_time seconds; 4 s in gives fillAmount 0.4. The first call after 10 s turns the
    /// collider on and spins menulinegroup[6] over the button once; later calls find the collider
    /// on and do nothing.
    /// </summary>
    private void CheckHelpBtn()
    {
        if (IsPause == 0)
        {
            if (hint_curr_time <= hint_fill_time)
            {
                if (menulinegroup[4].GetComponent<Collider2D>().enabled)
                    menulinegroup[4].GetComponent<Collider2D>().enabled=false;
                hint_curr_time += Time.deltaTime;
                menulinegroup[4].GetComponent<UnityEngine.UI.Image>().fillAmount = Mathf.Clamp01(hint_curr_time / hint_fill_time);
            }
            else
                if (!menulinegroup[4].GetComponent<Collider2D>().enabled)               
            {
                menulinegroup[4].GetComponent<Collider2D>().enabled = true;
                menulinegroup[6].transform.position = new Vector3(menulinegroup[4].transform.position.x, menulinegroup[4].transform.position.y, menulinegroup[6].transform.position.z);
                menulinegroup[6].transform.DORotate(new Vector3(0, 0, -625), 1f, RotateMode.Fast).SetEase(Ease.Linear).OnComplete(() =>
                {
                    menulinegroup[6].transform.position = new Vector3(0, 8, menulinegroup[6].transform.position.z);
                });
            }
        }
    }

    /// <summary>
    /// Re-reads the saved "difflevel" into DifficultyLevel (0 when it was never stored) and returns
    /// true only for 0.
    /// </summary>
    public bool IsDiffLvl()
    {
        bool k = true;
        DifficultyLevel = PlayerPrefs.GetInt("difflevel",0);
        if (DifficultyLevel != 0)
            k = false;
        return k;
    }

    /// <summary>
    /// Difficulty 0 shows menugroup 8 and 9, any other value shows 7 and 10; the shown pair gets z
    /// -0.002 and the hidden pair -0.001.
    /// </summary>
    public void SetDiffLevel()
    {

        if (DifficultyLevel == 0)
        {
            menugroup[7].SetActive(false);
            menugroup[7].transform.position = new Vector3(menugroup[7].transform.position.x, menugroup[7].transform.position.y, -0.001f);
            menugroup[8].SetActive(true);
            menugroup[8].transform.position = new Vector3(menugroup[8].transform.position.x, menugroup[8].transform.position.y, -0.002f);
            menugroup[9].SetActive(true);
            menugroup[9].transform.position = new Vector3(menugroup[9].transform.position.x, menugroup[9].transform.position.y, -0.002f);
            menugroup[10].SetActive(false);
            menugroup[10].transform.position = new Vector3(menugroup[10].transform.position.x, menugroup[10].transform.position.y, -0.001f);
        }
        else
        {
            menugroup[7].SetActive(true);
            menugroup[7].transform.position = new Vector3(menugroup[7].transform.position.x, menugroup[7].transform.position.y, -0.002f);
            menugroup[8].SetActive(false);
            menugroup[8].transform.position = new Vector3(menugroup[8].transform.position.x, menugroup[8].transform.position.y, -0.001f);
            menugroup[9].SetActive(false);
            menugroup[9].transform.position = new Vector3(menugroup[9].transform.position.x, menugroup[9].transform.position.y, -0.001f);
            menugroup[10].SetActive(true);
            menugroup[10].transform.position = new Vector3(menugroup[10].transform.position.x, menugroup[10].transform.position.y, -0.002f);
        }
    }

    /// <summary>
    /// Centres the zoom camera's viewport rect on zoomgroup[0] by mapping its world position into
    /// 0..1 viewport space. With screenmaxpos.x 5, screenmaxwh.x 10, x 0 and rect width 0.3,
    /// newrect.x = 5/10 - 0.15 = 0.35. RozrCoords must fill screenmaxwh first, since this divides
    /// by it.
    /// </summary>
    protected void SetZoomPos()
    {
        Vector2 campos;
        Vector2 maskpos;
        float xk=0.0f;
        float yk=0.0f;

        newrect.x = (screenmaxpos.x + zoomgroup[0].transform.position.x) / screenmaxwh.x - (zoomgroup[1].GetComponent<Camera>().rect.width / 2);
        newrect.y = (screenmaxpos.y + zoomgroup[0].transform.position.y) / screenmaxwh.y - (zoomgroup[1].GetComponent<Camera>().rect.height / 2);
        // xk is the fraction of the zoom window's half-width that overhangs the screen edge. 2.15
        // * maxxycam.x is half the rect width in world units, so with that half-width 1.5 and
        // right edge 5, x = 3.5 gives 0 and x = 5 gives 1.
        xk = (2.15f * maxxycam.x - (screenmaxpos.x - System.Math.Abs(zoomgroup[0].transform.position.x)))/(maxxycam.x*2.15f);
        yk = (2.15f * maxxycam.y - (screenmaxpos.y - System.Math.Abs(zoomgroup[0].transform.position.y)))/(maxxycam.y*2.15f);


        // When the rect would leave the viewport it is clamped to the edge. The camera and mask
        // then shift by xk times their maximum offset, in opposite directions, so the zoomed view
        // still follows the target; inside the bounds both offsets are 0.
        if (newrect.x > 0)
        {
            if (newrect.x >= 1 - zoomgroup[1].GetComponent<Camera>().rect.width)
            {
                newrect.x = 1 - zoomgroup[1].GetComponent<Camera>().rect.width;
                campos.x = -(maxxycam.x * xk);
                maskpos.x = (maskxypos.x * xk);
            }
            else
            {
                campos.x = 0;
                maskpos.x = 0;
            }
        }
        else
        {
            // At the left or bottom edge the rect sits at 0, and the offsets take the opposite
            // signs from the right or top case.
            newrect.x = 0;
            campos.x = maxxycam.x * xk;
            maskpos.x = -(maskxypos.x * xk);
        }

        if (newrect.y > 0)
        {
            if (newrect.y >= 1 - zoomgroup[1].GetComponent<Camera>().rect.height)
            {
                newrect.y = 1 - zoomgroup[1].GetComponent<Camera>().rect.height;
                campos.y = -(maxxycam.y * yk);
                maskpos.y = (maskxypos.y * yk);
            }
            else
            {
                campos.y = 0;
                maskpos.y = 0;
            }
        }
        else
        {
            newrect.y = 0;
            campos.y = maxxycam.y * yk;
            maskpos.y = -(maskxypos.y * yk);
        }
        zoomgroup[1].transform.localPosition = new Vector3(campos.x, campos.y, zoomgroup[1].transform.localPosition.z);
        zoomgroup[2].transform.localPosition = new Vector3(maskpos.x, maskpos.y, zoomgroup[2].transform.localPosition.z);
        zoomgroup[1].GetComponent<Camera>().rect = new Rect(newrect.x, newrect.y, zoomgroup[1].GetComponent<Camera>().rect.width, zoomgroup[1].GetComponent<Camera>().rect.height);
        // zoomgroup[3], active only when the zoom camera is off, follows the same target, so the
        // position is marked either way.
        zoomgroup[3].transform.position = new Vector3(zoomgroup[0].transform.position.x, zoomgroup[0].transform.position.y, zoomgroup[3].transform.position.z);
        // Starts a new 0.4 s rotation tween on every call.
        FlashLightRotate();
    }

    /// <summary>
    /// Caches the screen extents from GetScreen and derives maxxycam and maskxypos. By their
    /// formulas the two come out equal: the screen size times the zoom rect fraction, halved and
    /// divided by 2.15. Must run before SetZoomPos and SetStartLevel.
    /// </summary>
    protected void RozrCoords()
    {
        screenmaxpos = new Vector2(GetScreen.right, GetScreen.top);
        screenmaxwh = new Vector2(GetScreen.width, GetScreen.height);
        maxxycam = new Vector2(((screenmaxwh.x * zoomgroup[1].GetComponent<Camera>().rect.width / 2) / 2.15f), ((screenmaxwh.y * zoomgroup[1].GetComponent<Camera>().rect.height / 2 / 2.15f)));
        maskxypos = new Vector2((zoomgroup[1].GetComponent<Camera>().rect.width * (screenmaxwh.x) / 2.15f/ 2), (zoomgroup[1].GetComponent<Camera>().rect.height * (screenmaxwh.y)/2.15f/2));
        // Converts the 320x50 banner's pixel size to a fraction of Screen width and height, then
        // to world units measured back from the top-right corner; 320 px of 1280 on a 10-wide
        // screen with right edge 5 gives x 2.5.
        Vector2 admobxy = AdmobAd.Instance().GetAdSizeInPixels(AdmobAd.BannerAdType.Universal_Banner_320x50);
        myadmobpos.x = screenmaxpos.x - (screenmaxwh.x * (admobxy.x / Screen.width));
        myadmobpos.y = screenmaxpos.y - (screenmaxwh.y * (admobxy.y / Screen.height));
        // Returns the target, zoom camera and mask to their parent's origin.
        zoomgroup[0].transform.localPosition = new Vector3(0, 0, zoomgroup[0].transform.localPosition.z);
        zoomgroup[1].transform.localPosition = new Vector3(0, 0, zoomgroup[1].transform.localPosition.z);
        zoomgroup[2].transform.localPosition = new Vector3(0, 0, zoomgroup[2].transform.localPosition.z);
    }

    private void SetZoomGroupVisibility(bool enable)
    {
        zoomgroup[0].GetComponent<SpriteRenderer>().enabled = enable;
        zoomgroup[1].GetComponent<Camera>().enabled = enable;
        // zoomgroup[3] is the inverse: it is visible only while the zoom sprite and camera are
        // off.
        zoomgroup[3].SetActive(!enable);
    }

    /// <summary>
    /// Parks the marker and the menu panel at y = 8 and re-enables the top bar buttons. Game type 0
    /// gets the zoom view; other types get the plain marker.
    /// </summary>
    protected void AllOnStart()
    {
        menulinegroup[5].transform.position = new Vector3(0, 8, menulinegroup[5].transform.position.z);
        menugroup[0].transform.position = new Vector3(0, 8, menugroup[0].transform.position.z);
        zoomgroup[0].transform.position = new Vector3(0, 0, zoomgroup[0].transform.position.z);
        menulinegroup[3].GetComponent<Collider2D>().enabled = true;
        menulinegroup[4].GetComponent<Collider2D>().enabled = true;
        if (MyTypeGame == 0)
            SetZoomGroupVisibility(true);
        else
            SetZoomGroupVisibility(false);
        zoomgroup[0].SetActive(true);
        DifficultyLevel = PlayerPrefs.GetInt("difflevel",0);
        menulinegroup[4].GetComponent<UnityEngine.UI.Image>().fillAmount = 1;
        SetDiffLevel();
        // Starting above hint_fill_time with the collider already on makes the help button usable
        // at once, without the ready spin in CheckHelpBtn.
        hint_curr_time = hint_fill_time + 1;
        IsPause = 0;
    }

    /// <summary>
    /// Pauses, moves input from the level background and top bar to menu buttons 4 to 6, and slides
    /// menugroup[0] down to y = 0 over 1 s. menulinegroup[3] is re-enabled only when the slide
    /// ends.
    /// </summary>
    public void ShowMenu()
    {
        IsPause = 1;
        levelgroup[1].transform.FindChild("LevelFon").GetComponent<Collider2D>().enabled = false;
        menulinegroup[3].GetComponent<Collider2D>().enabled = false;
        menulinegroup[4].GetComponent<Collider2D>().enabled = false;
        menugroup[4].GetComponent<Collider2D>().enabled = true;
        menugroup[5].GetComponent<Collider2D>().enabled = true;
        menugroup[6].GetComponent<Collider2D>().enabled = true;
        zoomgroup[0].SetActive(false);
        menugroup[3].SetActive(true);
        menugroup[1].SetActive(false);
        menugroup[0].transform.DOMoveY(0f, 1f).OnComplete(() =>
        {
            menulinegroup[3].GetComponent<Collider2D>().enabled = true;
        });
    }

    /// <summary>
    /// Undoes ShowMenu. IsPause stays 1 during the 0.3 s slide up, so the timer and hint refill
    /// resume only after every collider is restored.
    /// </summary>
    public void HideMenu()
    {
        menulinegroup[3].GetComponent<Collider2D>().enabled = false;
        menugroup[0].transform.DOMoveY(8f, 0.3f).OnComplete(() =>
        {
            levelgroup[1].transform.FindChild("LevelFon").GetComponent<Collider2D>().enabled = true;
            menulinegroup[3].GetComponent<Collider2D>().enabled = true;
            menugroup[4].GetComponent<Collider2D>().enabled = false;
            menugroup[5].GetComponent<Collider2D>().enabled = false;
            menugroup[6].GetComponent<Collider2D>().enabled = false;
            menulinegroup[4].GetComponent<Collider2D>().enabled = true;
            zoomgroup[0].SetActive(true);
            IsPause = 0;
        });
    }

    /// <summary>
    /// Pads values below 10 with a zero: (5, 7) gives "05:07" and (12, 30) gives "12:30"; minutes
    /// are never cut, so 100 or more shows three digits.
    /// </summary>
    protected void SetTimeLvl( int mymn, int mysec)
    {
        string mytimestring=string.Empty;

        if (mymn < 10)
            mytimestring = "0";
        mytimestring = mytimestring + mymn+":";
        if (mysec < 10)
            mytimestring = mytimestring + "0";
        mytimestring = mytimestring + mysec;
        menulinegroup[1].GetComponent<UnityEngine.UI.Text>().text = mytimestring;
    }

    /// <summary>
    /// Counts the top bar score up from LastScore to CurrentScore, one number every 0.005 s; going
    /// from 100 to 103 shows 100, 101, 102 and 103 at 0, 5, 10 and 15 ms. LastScore moves at once,
    /// so later calls only schedule the new range.
    /// </summary>
    protected void UpdateScore()
    {
        if (CurrentScore > LastScore)
        {
            for (int i = LastScore; i <= CurrentScore; i++)
            {
                UpdSc(i - LastScore, "" + i);
            }
            LastScore = CurrentScore;
        }
    }

    void UpdSc(int step, string text)
    {
        DOVirtual.DelayedCall(step * 0.005f, () =>
            {
                menulinegroup[7].GetComponent<UnityEngine.UI.Text>().text = text;
            });
    }

    /// <summary>
    /// Reads the level's best score from SCSelectLvl.Instance, so its progress list must already be
    /// loaded; then zeroes the score, the found count, both timers and their labels.
    /// </summary>
    protected void MyTimeInit()
    {
        menulinegroup[2].GetComponent<UnityEngine.UI.Text>().text = "" + SCSelectLvl.Instance.LevelProgress[LevelChoice - 1].bestscore;
        menulinegroup[7].GetComponent<UnityEngine.UI.Text>().text = "0";
        LastFindObj = 0;
        CurrentScore = 0;
        LastScore = 0;
        menugroup[2].GetComponent<UnityEngine.UI.Text>().text = "" + 0;
        mycurrenttime = 0.0f;
        mytime = 0.0f;
        menulinegroup[1].GetComponent<UnityEngine.UI.Text>().text = "00:00";
    }

    protected void TimeIncrease()
    {
        int nmn, nsec;
        if ((LastFindObj < 10) && (IsPause == 0))
        {
            mycurrenttime += Time.deltaTime;
            mytime += Time.deltaTime;
            // mytime is reset to 0 rather than reduced by 1, and the label is rebuilt from
            // mycurrenttime; 75.4 s gives minutes 1 and seconds 15.
            if (mytime >= 1)
            {
                mytime = 0;
                nmn = (int)System.Math.Floor(mycurrenttime / 60);
                nsec = (int)(mycurrenttime - (nmn * 60));
                SetTimeLvl(nmn, nsec);
            }
            // The score animation runs from here as well, so it also stops while paused or after
            // ten finds.
            UpdateScore();
        }
    }

    /// <summary>
    /// Picks the angle by the quadrant of zoomgroup[4]'s world position: top-left 0, bottom-left
    /// 90, bottom-right 180, top-right 270 degrees. Points on x = 0 count as left and points on y =
    /// 0 count as top.
    /// </summary>
    private void FlashLightRotate()
    {
        Vector3 cpos = zoomgroup[4].transform.position;
        if ((cpos.x <= 0) && (cpos.y >= 0))
        {
            zoomgroup[4].transform.DORotate(new Vector3(0, 0, 0), 0.4f, RotateMode.Fast);
        }
        else
            if ((cpos.x <= 0) && (cpos.y < 0))
            {
                zoomgroup[4].transform.DORotate(new Vector3(0, 0, 90), 0.4f, RotateMode.Fast);
            }
            else
                if ((cpos.x > 0) && (cpos.y < 0))
                {
                    zoomgroup[4].transform.DORotate(new Vector3(0, 0, 180), 0.4f, RotateMode.Fast);
                }
                else
                {
                    zoomgroup[4].transform.DORotate(new Vector3(0, 0, 270), 0.4f, RotateMode.Fast);
                }
    }

    /// <summary>
    /// Advances only below level 15 and below LastOpenLevel, which StartEndLevel raises on a first
    /// clear, so finishing the highest open level still lets the player move on; otherwise it goes
    /// back to level select.
    /// </summary>
    public void StartNextLevel()
    {
        if ((LevelChoice < 15) && (LevelChoice < LastOpenLevel))
        {
            LevelChoice++;
            GameManager.Instance.LayoutTransition(GameManager.Scenes.Playground);
        }
        else
            GameManager.Instance.LayoutTransition(GameManager.Scenes.SCSelectLvl);
    }

    /// <summary>
    /// Pauses and disables every button, and shows menugroup[1] in place of the pause menu's
    /// menugroup[3]. It bounces the panel to -0.3, 0.1 and 0 over 0.7 s before scoring.
    /// </summary>
    public void StartEndLevel()
    {
        IsPause = 1;
        menulinegroup[3].GetComponent<Collider2D>().enabled = false;
        menulinegroup[4].GetComponent<Collider2D>().enabled = false;
        menugroup[4].GetComponent<Collider2D>().enabled = false;
        menugroup[5].GetComponent<Collider2D>().enabled = false;
        menugroup[6].GetComponent<Collider2D>().enabled = false;
        zoomgroup[0].SetActive(false);
        menugroup[3].SetActive(false);
        menugroup[1].SetActive(true);
        menugroup[0].transform.DOMoveY(-0.3f, 0.4f).SetEase(Ease.Linear).OnComplete(() =>
        {
            menugroup[0].transform.DOMoveY(0.1f, 0.2f).SetEase(Ease.Linear).OnComplete(() =>
            {
                menugroup[0].transform.DOMoveY(0, 0.1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    // The bonus comes from whole seconds t: under 60 gives 870 + (60 - t) * 30 (t
                    // = 45 gives 1320); 60 to 119 gives 270 + (120 - t) * 10 (t = 60 gives 870);
                    // 120 to 299 gives 300 - t (t = 120 gives 180). At 300 or more nothing is
                    // added and the progress is not updated, but it is still saved.
                    int nsec = (int)System.Math.Floor(mycurrenttime);
                    if (nsec < 300)
                    {
                        if (nsec < 120)
                        {
                            if (nsec < 60)
                            {
                                CurrentScore += 870+(60 - nsec) * 30;
                            }
                            else
                            {
                                CurrentScore += 270+(120 - nsec) * 10;
                            }
                        }
                        else
                        {
                            CurrentScore += 300 - nsec;
                        }
                        SCSelectLvl.Instance.mlit.isopened = 1;
                        // mlit is reused as a new open entry for the next level, at index
                        // LevelChoice. It is written only when the played level is the highest
                        // open one, so replaying older levels never resets later progress.
                        if ((LevelChoice < 15) && (SCSelectLvl.Instance.LastOpenLevel <= LevelChoice))
                        {
                            SCSelectLvl.Instance.mlit.besttime = 0;
                            SCSelectLvl.Instance.mlit.bestscore = 0;
                            // MyLevelInfo is a struct, so a list element cannot be edited in
                            // place; the entry is replaced with RemoveAt and Insert at the same
                            // index.
                            SCSelectLvl.Instance.LevelProgress.RemoveAt(LevelChoice);
                            SCSelectLvl.Instance.LevelProgress.Insert(LevelChoice, SCSelectLvl.Instance.mlit);
                            SCSelectLvl.Instance.LastOpenLevel += 1;
                            LastOpenLevel += 1;
                        }

                        // The played level's entry starts from its saved values, so fields not
                        // beaten here keep them; a level with no best time yet (0) takes this one.
                        SCSelectLvl.Instance.mlit = SCSelectLvl.Instance.LevelProgress[LevelChoice - 1];
                        if ((SCSelectLvl.Instance.mlit.besttime == 0) || (SCSelectLvl.Instance.mlit.besttime > nsec))
                            SCSelectLvl.Instance.mlit.besttime = nsec;
                        // Compared with the stored entry, so the best score only ever goes up.
                        if (SCSelectLvl.Instance.LevelProgress[LevelChoice - 1].bestscore < CurrentScore)
                            SCSelectLvl.Instance.mlit.bestscore = CurrentScore;
                        SCSelectLvl.Instance.LevelProgress.RemoveAt(LevelChoice - 1);
                        SCSelectLvl.Instance.LevelProgress.Insert(LevelChoice - 1, SCSelectLvl.Instance.mlit);
                    }
                    SCSelectLvl.Instance.MySaveLevelData();


                    // Counts the end panel score up by one step every 0.5 ms; the last step
                    // re-enables the buttons.
                    for (int i = 0; i <= CurrentScore; i++)                   
                        SetCurrentScore(i);                 
                });
            });
        });
    }

    /// <summary>
    /// Schedules one step of the count. The top bar follows only above LastScore. The step equal to
    /// CurrentScore enables buttons 4 and 5, and also 6 when the next level's entry exists and is
    /// open.
    /// </summary>
    private void SetCurrentScore(int n)
    {
        DOVirtual.DelayedCall(n * 0.0005f, () =>
            {
                menugroup[2].GetComponent<UnityEngine.UI.Text>().text = "" + n;
                if (n > LastScore)
                   menulinegroup[7].GetComponent<UnityEngine.UI.Text>().text = "" + n;
                if (n == CurrentScore)
                {
                    menugroup[4].GetComponent<Collider2D>().enabled = true;
                    menugroup[5].GetComponent<Collider2D>().enabled = true;
                    if ((LevelChoice < SCSelectLvl.Instance.LevelProgress.Count) && (SCSelectLvl.Instance.LevelProgress[LevelChoice].isopened != 0))
                        menugroup[6].GetComponent<Collider2D>().enabled = true;
                }
            });
    }

    /// <summary>
    /// Instantiates the prefab for MyTypeGame and LevelChoice under levelgroup[0]. It sizes the
    /// LevelFon collider to the screen scaled by 1.333, minus a strip 1.32 wide on the left; the
    /// 0.66 offset is half that strip, so the right edge lands at half the full scaled width.
    /// Difficulty 0 moves 7 of the ten objects, any other value 4.
    /// </summary>
    protected void SetStartLevel()
    {
        float offsx = 1.333f; 
        LastOpenLevel = SCSelectLvl.Instance.LastOpenLevel;
        menulinegroup[0].GetComponent<UnityEngine.UI.Text>().text = "" + LevelChoice;
        levelgroup[1] = CreateGameObject(lvlsprefab[MyTypeGame].levelsprefab[LevelChoice - 1]);
        levelgroup[1].transform.FindChild("LevelFon").GetComponent<BoxCollider2D>().size = new Vector2((screenmaxwh.x - 1.32f) * offsx, screenmaxwh.y * offsx);
        levelgroup[1].transform.FindChild("LevelFon").GetComponent<BoxCollider2D>().offset = new Vector2(0.66f*offsx, 0);
        levelgroup[1].SetActive(true);

        if (DifficultyLevel == 0)
            ObjPosRandom(7);
        else
            ObjPosRandom(4);
    }

    private void CheckNewPos(Vector3 newpos, int o)
    {
        // Clamps inside the screen with a 10 percent margin, plus the 1.32 strip on the left:
        // right edge 5 gives x in -3.18 to 4.5.
        newpos.x=Mathf.Clamp(newpos.x, 1.32f + screenmaxpos.x / 10 - screenmaxpos.x, screenmaxpos.x - screenmaxpos.x / 10);
        newpos.y = Mathf.Clamp(newpos.y, screenmaxpos.y / 10 - screenmaxpos.y, screenmaxpos.y - screenmaxpos.y / 10);
        // A point in the banner corner is moved 0.7 to 5.0 units below myadmobpos.y, because the
        // integer Range excludes 51.
        if ((newpos.x >= myadmobpos.x - 0.25f) && (newpos.y >= myadmobpos.y - 0.25f))
        {
            int rndx = UnityEngine.Random.Range(7, 51);
            newpos.y = myadmobpos.y - (rndx * 0.1f);
        }
        LevelContainer.Instance.Bobj[o].transform.position = newpos;
    }

    /// <summary>
    /// Walks all ten objects and moves exactly count of them. Each one is picked on a coin flip,
    /// but once the skips reach 10 - count every remaining object is forced; with count 7, after
    /// three skips all the rest are moved.
    /// </summary>
    private void ObjPosRandom(int count)
    {
        Vector3 objnewpos;
        int x, rx, moved;
        moved = 0;
        for (int i = 0; i < 10; i++)
        {
            if (moved < count)
            {
                rx = UnityEngine.Random.Range(0, 2);
                if ((rx == 1) || ((i - moved) >= 10 - count))
                {
                    moved += 1;
                    objnewpos = Vector3.zero;
                    // The integer Range excludes its maximum, so each offset runs from -2.1 to 2.0
                    // units.
                    x = UnityEngine.Random.Range(-21, 21);
                    objnewpos.x = LevelContainer.Instance.Bobj[i].transform.position.x + (x * 0.1f);
                    x = UnityEngine.Random.Range(-21, 21);
                    objnewpos.y = LevelContainer.Instance.Bobj[i].transform.position.y + (x * 0.1f);
                    objnewpos.z = LevelContainer.Instance.Bobj[i].transform.position.z;
                    CheckNewPos(objnewpos, i);
                }
            }
        }
    }

    
    /// <summary>
    /// pos defaults to the zero vector, and passing defaultPos false uses the prefab's own
    /// position; the copy is parented to levelgroup[0].
    /// </summary>
    private GameObject CreateGameObject(GameObject obj, bool defaultPos = true, Vector3 pos = new Vector3())
    {
        if (!defaultPos)
            pos = obj.transform.position;
        GameObject newObj = Instantiate(obj, pos, Quaternion.identity) as GameObject;
        newObj.transform.SetParent(levelgroup[0].transform);
        return newObj;
    }


    /// <summary>
    /// The order matters: AllOnStart loads DifficultyLevel, and RozrCoords fills the screen values
    /// that SetZoomPos divides by and that SetStartLevel and CheckNewPos use for sizes and clamps.
    /// </summary>
    public override void Init()
    {
        ManagerGoogle.Instance.ShowSmallBanner();
        AudioController.PlayStream(PGSource, PGAClip, true);
        AllOnStart();
        RozrCoords();
        SetZoomPos();
        MyTimeInit();
        SetStartLevel();
    }

    /// <summary>
    /// Kills all tweens, including score counts still pending, then puts the main camera back to
    /// size 4 at the origin and destroys the level instance.
    /// </summary>
    public override void Release()
    {
        DOTween.KillAll();
        Maincam.GetComponent<Camera>().orthographicSize = 4.0f;
        Maincam.transform.position = new Vector3(0, 0, Maincam.transform.position.z);
        Destroy(levelgroup[1]);
    }

    /// <summary>
    /// Each call makes the zoom window follow its target, then advances the timer and score, then
    /// the hint refill.
    /// </summary>
    public override void Process()
    {
        SetZoomPos();
        TimeIncrease();
        CheckHelpBtn();
    }

}
