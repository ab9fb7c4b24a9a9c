using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;
using Json = LitJson;

/// <summary>
/// Plays the game through the host's commands, on the scene that example/ builds.
/// </summary>
public class GameTests : IDisposable
{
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
        return name + " " + string.Join(" ", Array.ConvertAll(a, v => v.ToString(CultureInfo.InvariantCulture)));
    }

    static string Show() { return Host.Run("show"); }

    /// <summary>From the splash through the menu and the mode screen into a level.</summary>
    static void Open(int mode, int level)
    {
        Do("wait 2", "tap 0 0", mode == 0 ? "tap -2 0" : "tap 2 0", Cmd("tap", -4 + 2 * ((level - 1) % 5), 2 - 2 * ((level - 1) / 5)));
    }

    /// <summary>Drags the lens onto target i from a point beside it, then taps it and waits out the zoom.</summary>
    static void Find(int i)
    {
        Vector3 l = Lens, t = LevelContainer.Instance.Bobj[i].transform.position;
        float y = l.y > 0 ? l.y - 1.2f : l.y + 1.2f;
        Do(Cmd("drag", l.x, y, t.x, y + t.y - l.y), Cmd("tap", t.x, t.y), "wait 1.4");
    }

    static void FindAll()
    {
        for (int i = 0; i < 10; i++)
            if (LevelContainer.Instance.Sobj[i].activeSelf)
                Find(i);
        Do("wait 3");
    }

    List<SCSelectLvl.MyLevelInfo> Saved(int mode)
    {
        return Json.JsonMapper.ToObject<List<SCSelectLvl.MyLevelInfo>>(File.ReadAllText(Path.Combine(dir, "LevelInfoGT" + mode + ".json")));
    }

    [Fact]
    public void PlaysFromTheSplashIntoLevelOne()
    {
        Do("wait 1.9");
        Assert.Contains("layout Splash", Show());
        Do("wait 0.1");
        Assert.Contains("layout Menu", Show());
        Do("tap 0 0");
        Assert.Contains("layout SCTypeGame", Show());
        Assert.True(SCTypeGame.Instance.SCTSource.isPlaying);
        Assert.False(ManagerGoogle.Instance.bannerShown);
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
        Do("tap 2 -2");
        Assert.Contains("text Level: 2\n", Show());
        Do("wait 70");
        FindAll();
        Do("tap -2 -2", "tap -4 2");
        Assert.Contains("text Best: " + best + "\n", Show());
        Do("wait 30");
        FindAll();
        Assert.True(Pg.CurrentScore < best);
        Assert.Equal(best, Saved(0)[0].bestscore);
    }
}
