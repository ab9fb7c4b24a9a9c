/*
 * Plays the game through text commands and checks the state it leaves behind. Each test instance
 * builds the host on a fresh temporary directory and deletes it on dispose. Tests send wait, tap,
 * drag and show commands through Host.Run, then read the controller and level singletons, the text
 * that show returns, and the per-mode progress JSON files in that directory. Open walks from the
 * splash into a level, Find and FindAll clear targets with the lens, and Saved and Write read and
 * seed progress files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Json = LitJson;

/// <summary>
/// Plays the game through the host's commands, on the scene that example/ builds.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own directory and never sees
    /// progress files written by another.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "hog-tests-" + Guid.NewGuid());

    public GameTests() { Host.Build(dir); }

    public void Dispose() { Directory.Delete(dir, true); }

    static PlaygroundController Pg { get { return PlaygroundController.Instance; } }
    static Vector3 Lens { get { return Pg.zoomgroup[0].transform.position; } }

    static void Do(params string[] commands)
    {
        foreach (string c in commands)
            Host.Run(c);
    }

    static string Cmd(string name, params float[] a)
    {
        // Formats with the invariant culture so the decimal separator is always a point:
        // Cmd("tap", -5.74f, 1) gives "tap -5.74 1".
        return name + " " + string.Join(" ", Array.ConvertAll(a, v => v.ToString(CultureInfo.InvariantCulture)));
    }

    static string Show() { return Host.Run("show"); }

    /// <summary>From the splash through the menu and the mode screen into a level.</summary>
    static void Open(int mode, int level)
    {
        // The wait passes the splash, which gives way to the menu at two seconds. Level buttons
        // sit five to a row, two units apart: level 1 taps (-4, 2), level 7 taps (-2, 0) and level
        // 15 taps (4, -2).
        Do("wait 2", "tap 0 0", mode == 0 ? "tap -2 0" : "tap 2 0", Cmd("tap", -4 + 2 * ((level - 1) % 5), 2 - 2 * ((level - 1) / 5)));
    }

    /// <summary>Drags the lens onto target i from a point beside it, then taps it and waits out the zoom.</summary>
    static void Find(int i)
    {
        Vector3 l = Lens, t = LevelContainer.Instance.Bobj[i].transform.position;
        // The drag starts 1.2 units off the lens, below it in the upper half and above it
        // otherwise. It ends at the same offset from the target, so the lens moves by exactly t -
        // l.
        float y = l.y > 0 ? l.y - 1.2f : l.y + 1.2f;
        Do(Cmd("drag", l.x, y, t.x, y + t.y - l.y), Cmd("tap", t.x, t.y), "wait 1.4");
    }

    static void FindAll()
    {
        // Targets that are already inactive are skipped, including those found together with an
        // earlier one; the final wait lets the tally appear.
        for (int i = 0; i < 10; i++)
            if (LevelContainer.Instance.Sobj[i].activeSelf)
                Find(i);
        Do("wait 3");
    }

    List<SCSelectLvl.MyLevelInfo> Saved(int mode)
    {
        // Progress is kept in one file per mode, LevelInfoGT0.json or LevelInfoGT1.json, each a
        // JSON list with one entry per level.
        return Json.JsonMapper.ToObject<List<SCSelectLvl.MyLevelInfo>>(File.ReadAllText(Path.Combine(dir, "LevelInfoGT" + mode + ".json")));
    }

    [Fact]
    public void PlaysFromTheSplashIntoLevelOne()
    {
        // The splash still shows at 1.9 seconds and the menu at 2.0.
        Do("wait 1.9");
        Assert.Contains("layout Splash", Show());
        Do("wait 0.1");
        Assert.Contains("layout Menu", Show());
        Do("tap 0 0");
        Assert.Contains("layout SCTypeGame", Show());
        Assert.True(SCTypeGame.Instance.SCTSource.isPlaying);
        Assert.False(ManagerGoogle.Instance.bannerShown);
        // Mode 0's level select opens with only level 1 unlocked, and its progress file already
        // holds all 15 levels.
        Do("tap -2 0");
        string select = Show();
        Assert.Contains("button Level 1 at", select);
        Assert.DoesNotContain("button Level 2 ", select);
        Assert.Equal(new[] { 1, 0 }, Saved(0).ConvertAll(l => l.isopened).GetRange(0, 2));
        Assert.Equal(15, Saved(0).Count);
        Do("tap -4 2");
        string play = Show();
        foreach (string text in new[] { "Level: 1", "Best: 0", "Time: 00:00", "Score: 0" })
            Assert.Contains("text " + text + "\n", play);
        Assert.True(ManagerGoogle.Instance.bannerShown);
        // Nothing under the 320 x 50 banner: 3.2 x 0.5 world units at the top right.
        foreach (GameObject target in LevelContainer.Instance.Bobj)
            Assert.False(target.transform.position.x >= 2.95f && target.transform.position.y >= 3.25f);
    }

    [Fact]
    public void AFirstFinishRecordsItsTimeAndASlowerReplayKeepsIt()
    {
        Open(0, 1);
        FindAll();
        int time = Saved(0)[0].besttime;
        Assert.Equal((int)Pg.mycurrenttime, time);
        Assert.True(time > 0);
        // Play again from the tally screen; the 30-second wait makes the replay slower than the
        // first finish.
        Do("tap 0 -2", "wait 30");
        FindAll();
        Assert.Equal(time, Saved(0)[0].besttime);
    }

    [Fact]
    public void ALowerReplayKeepsTheBestScoreAfterAnotherLevelsTally()
    {
        Open(0, 1);
        FindAll();
        int best = Pg.CurrentScore;
        // Next level goes straight to level 2, which is finished after a long wait before level
        // select and level 1's button reopen level 1.
        Do("tap 2 -2");
        Assert.Contains("text Level: 2\n", Show());
        Do("wait 70");
        FindAll();
        Do("tap -2 -2", "tap -4 2");
        Assert.Contains("text Best: " + best + "\n", Show());
        // A 30-second head start gives a lower tally than the first run, and that tally must not
        // replace the saved best.
        Do("wait 30");
        FindAll();
        Assert.True(Pg.CurrentScore < best);
        Assert.Equal(best, Saved(0)[0].bestscore);
    }

    /// <summary>
    /// Seeds a mode's progress file with 15 levels, of which the first open are unlocked: open 2
    /// unlocks levels 1 and 2.
    /// </summary>
    void Write(int mode, int open)
    {
        var levels = new List<SCSelectLvl.MyLevelInfo>();
        for (int i = 0; i < 15; i++)
            levels.Add(new SCSelectLvl.MyLevelInfo { isopened = i < open ? 1 : 0 });
        File.WriteAllText(Path.Combine(dir, "LevelInfoGT" + mode + ".json"), Json.JsonMapper.ToJson(levels));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void TheLensFollowsADragInsideThePlayAreaWithoutZooming(int mode)
    {
        Open(mode, 1);
        // The lens starts at the origin and moves by the drag's delta (-2, +1), while the main
        // camera stays at size 4.
        Do("drag 3 -3 1 -2");
        Assert.Equal(-2, Lens.x, 3);
        Assert.Equal(1, Lens.y, 3);
        Assert.Equal(4, Camera.main.orthographicSize);
        // In mode 0 the zoom camera's viewport follows the lens across the 12.8-unit width that
        // starts at -6.4: x -2 gives 4.4 / 12.8 - 0.1 = 0.24375. In mode 1 that camera is off and
        // zoomgroup[3] follows the lens x instead.
        if (mode == 0)
            Assert.Equal((6.4f - 2) / 12.8f - 0.1f, Pg.zoomgroup[1].GetComponent<Camera>().rect.x, 3);
        else
        {
            Assert.False(Pg.zoomgroup[1].GetComponent<Camera>().enabled);
            Assert.Equal(Lens.x, Pg.zoomgroup[3].transform.position.x);
        }
        // A delta of (-8, +8) overshoots, so the lens is clamped at x = 1.32 - 6.4 = -5.08 and y =
        // 4.
        Do("drag 3 -3 -5 5");
        Assert.Equal(1.32f - 6.4f, Lens.x, 3);
        Assert.Equal(4, Lens.y, 3);
    }

    [Fact]
    public void ATapZoomsInOnTheLensAndFindsTheTargetUnderIt()
    {
        Open(0, 1);
        Vector3 t = LevelContainer.Instance.Bobj[9].transform.position;
        // Dragging from (0, 1.2) relies on the lens still being at the origin. Half a second after
        // the tap the camera has zoomed to size 1 and target 9 still shows.
        Do(Cmd("drag", 0, 1.2f, t.x, 1.2f + t.y), Cmd("tap", t.x, t.y), "wait 0.5");
        Assert.Equal(1, Camera.main.orthographicSize, 3);
        Assert.True(LevelContainer.Instance.Sobj[9].activeSelf);
        // A target scattered within the find radius of the lens is found with target 9.
        float r = LevelContainer.Instance.radius;
        int near = LevelContainer.Instance.Bobj.Count(o => (o.transform.position.x - Lens.x) * (o.transform.position.x - Lens.x) + (o.transform.position.y - Lens.y) * (o.transform.position.y - Lens.y) <= r * r);
        // One second later every target within the radius counts as found at once, worth 100
        // points each. Half a second after that, the score text updates and the camera is back at
        // size 4.
        Do("wait 1");
        Assert.False(LevelContainer.Instance.Sobj[9].activeSelf);
        Assert.Equal(near, Pg.LastFindObj);
        Assert.Equal(100 * near, Pg.CurrentScore);
        Do("wait 0.5");
        Assert.Contains("text Score: " + 100 * near + "\n", Show());
        Assert.Equal(4, Camera.main.orthographicSize);
    }

    [Fact]
    public void TheClockRunsWhilePlayingAndStopsWhilePaused()
    {
        Open(0, 1);
        // 65 seconds shows as 01:05. The tap at (-5.74, -3.4) is the pause button, and five paused
        // seconds leave the clock unchanged.
        Do("wait 65");
        Assert.Contains("text Time: 01:05\n", Show());
        Do("tap -5.74 -3.4", "wait 5");
        Assert.Contains("text Time: 01:05\n", Show());
    }

    [Fact]
    public void TheHintPointsAtTheFirstTargetNotFoundAndRefillsInTenSeconds()
    {
        Open(0, 1);
        Find(0);
        // Target 0 is already found, so the hint tapped at (-5.74, -2.5) must place its marker on
        // the first target that is still active.
        Do("tap -5.74 -2.5", "wait 0.5");
        Vector3 marker = Pg.menulinegroup[5].transform.position;
        Vector3 target = LevelContainer.Instance.Bobj[Array.FindIndex(LevelContainer.Instance.Sobj, o => o.activeSelf)].transform.position;
        Assert.Equal(target.x, marker.x);
        Assert.Equal(target.y, marker.y);
        // The hint button stays hidden while it recharges and comes back after ten seconds with
        // its fill image full.
        Assert.DoesNotContain("button Hint", Show());
        Do("wait 10");
        Assert.Contains("button Hint", Show());
        Assert.Equal(1, Pg.menulinegroup[4].GetComponent<UnityEngine.UI.Image>().fillAmount);
    }

    [Fact]
    public void ThePauseMenuSlidesInAndOutAndItsSwitchSetsHowManyTargetsAreScattered()
    {
        Open(0, 1);
        LevelContainer prefab = Pg.lvlsprefab[0].levelsprefab[0].GetComponent<LevelContainer>();
        // A target counts as scattered when its position differs from the level prefab's; on easy,
        // five to seven of the ten move.
        Func<int, bool> moved = i => prefab.Bobj[i].transform.position.x != LevelContainer.Instance.Bobj[i].transform.position.x
            || prefab.Bobj[i].transform.position.y != LevelContainer.Instance.Bobj[i].transform.position.y;
        Func<int, int> movedFrom = first => Enumerable.Range(first, 10 - first).Count(i => moved(i));
        Assert.InRange(movedFrom(0), 5, 7);
        // Pausing slides the menu to y 0 within a second. The switch at (0, 1) stores difficulty 1
        // (hard) in PlayerPrefs, and resuming slides the menu back to y 8.
        Do("tap -5.74 -3.4", "wait 1");
        Assert.Equal(1, Pg.IsPause);
        Assert.Equal(0, Pg.menugroup[0].transform.position.y);
        Assert.Contains("text Difficulty: easy\n", Show());
        Do("tap 0 1");
        Assert.Equal(1, PlayerPrefs.GetInt("difflevel", 0));
        Assert.Contains("text Difficulty: hard\n", Show());
        Do("tap -5.74 -3.4", "wait 0.5");
        Assert.Equal(0, Pg.IsPause);
        Assert.Equal(8, Pg.menugroup[0].transform.position.y);
        // Pause and play again so the level is laid out on hard.
        Do("tap -5.74 -3.4", "wait 1", "tap 0 -2");
        // The four are picked at random among the ten, so a replay soon moves one past the first four.
        for (int k = 0; k < 10 && movedFrom(4) == 0; k++)
            Do("tap -5.74 -3.4", "wait 1", "tap 0 -2");
        // On hard, one to four targets move.
        Assert.InRange(movedFrom(0), 1, 4);
        Assert.NotEqual(0, movedFrom(4));
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(60, 1)]
    [InlineData(120, 2)]
    [InlineData(300, 3)]
    public void TheTallyAddsTheBonusOfItsTimeBandAndSavesOnlyUnder300Seconds(int wait, int band)
    {
        Open(0, 1);
        Do("wait " + wait);
        FindAll();
        int nsec = (int)Pg.mycurrenttime;
        Assert.InRange(nsec, new[] { 0, 60, 120, 300 }[band], new[] { 59, 119, 299, 999 }[band]);
        // Finishing at 65 s falls in band 1 and scores 1000 + 270 + (120 - 65) * 10 = 1820. At 5
        // s, band 0 gives 1000 + 870 + 55 * 30 = 3520. At 300 s or more, only the 1000 base
        // counts.
        Assert.Equal(1000 + new[] { 870 + (60 - nsec) * 30, 270 + (120 - nsec) * 10, 300 - nsec, 0 }[band], Pg.CurrentScore);
        string shown = Show();
        Assert.Contains("text Tally: " + Pg.CurrentScore + "\n", shown);
        // From 300 seconds on there is no next-level button, level 2 stays locked and no best
        // score is saved.
        Assert.Equal(band < 3, shown.Contains("button Next level"));
        Assert.Equal(band < 3 ? 1 : 0, Saved(0)[1].isopened);
        Assert.Equal(band < 3 ? Pg.CurrentScore : 0, Saved(0)[0].bestscore);
        Do("wait 2");
        // The clock stays stopped after the tally.
        Assert.Equal(nsec, (int)Pg.mycurrenttime);
    }

    [Fact]
    public void OnlyTheFurthestOpenLevelUnlocksTheNextAndNextNeverEntersALockedLevel()
    {
        Write(0, 2);
        Open(0, 1);
        FindAll();
        // Finishing level 1 while level 2 is already open does not unlock level 3.
        Assert.Equal(0, Saved(0)[2].isopened);
        Do("tap 2 -2");
        Assert.Contains("text Level: 2\n", Show());
        // Next from level 2's pause menu falls back to level select because level 3 is locked;
        // with all 15 open, next from level 15 does the same.
        Do("tap -5.74 -3.4", "wait 1", "tap 2 -2");
        Assert.Contains("layout SCSelectLvl", Show());
        Write(0, 15);
        // Rebuilding on the same directory starts again at the splash and reads the rewritten
        // file.
        Host.Build(dir);
        Open(0, 15);
        Do("tap -5.74 -3.4", "wait 1", "tap 2 -2");
        Assert.Contains("layout SCSelectLvl", Show());
    }

    [Fact]
    public void AnEmptyProgressFileLocksEveryLevelAndEachModeKeepsItsOwnFile()
    {
        File.WriteAllText(Path.Combine(dir, "LevelInfoGT1.json"), "");
        // An empty mode 1 file shows no level buttons, while mode 0 still shows level 1 and the
        // empty file is left as it was.
        Do("wait 2", "tap 0 0", "tap 2 0");
        Assert.DoesNotContain("button Level", Show());
        Host.Build(dir);
        Do("wait 2", "tap 0 0", "tap -2 0");
        Assert.Contains("button Level 1 at", Show());
        Assert.Equal("", File.ReadAllText(Path.Combine(dir, "LevelInfoGT1.json")));
    }

    [Fact]
    public void PlayAgainRestartsTheLevelAndLevelSelectLeavesIt()
    {
        Open(0, 1);
        // Play again after two seconds resets the clock, unpauses and leaves a single level
        // instance under the level group.
        Do("wait 2", "tap -5.74 -3.4", "wait 1", "tap 0 -2");
        Assert.Contains("text Time: 00:00\n", Show());
        Assert.Equal(0, Pg.IsPause);
        Assert.Single(Pg.levelgroup[0].GetComponentsInChildren<LevelContainer>());
        // Level select at (-2, -2) in the pause menu leaves the level.
        Do("tap -5.74 -3.4", "wait 1", "tap -2 -2");
        Assert.Contains("layout SCSelectLvl", Show());
    }
}
