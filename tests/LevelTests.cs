/*
 * Plays levels built from written bundles and checks grading, the special meter and calibration.
 * Play writes a kit at 120 BPM and speed 7, makes it the current kit, loads the scene, and steps
 * up to 1000 frames until the level accepts input. PlayTo steps until one frame before a given
 * level time, or until game over, so the key that Press then sends falls in the frame that reaches
 * that time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests
{
    static LevelController Level { get { return LevelController.Instance; } }
    static PadsManager Pads { get { return PadsManager.Instance; } }

    static Kit Play(int id, string tiles, string scene = "game")
    {
        var kit = new Kit { Id = id, Name = "Level" + id, BPM = 120, Speed = 7 };
        Game.WriteBundle(kit.AssetBundlePath, "{\"tiles\":[" + tiles + "]}", 20);
        MainManager.Instance.CurrentKit = kit;
        SceneManager.LoadScene(scene);
        Until(() => Level != null && !Level.IsInputLocked);
        return kit;
    }

    static void Until(System.Func<bool> condition)
    {
        for (int i = 0; i < 1000 && !condition(); i++) Game.Frames(1);
        Assert.True(condition());
    }

    static void PlayTo(float time)
    {
        Until(() => Level.LevelTime >= time - Host.FrameTime || Level.IsGameOver);
    }

    static void Press(float time, string key)
    {
        PlayTo(time);
        Host.Command("key " + key);
    }

    /// <summary>
    /// Beats 5 to 8 in columns 0 to 3, then a coin in column 0 at beat 9; at 0.5 s a beat with beat
    /// 1 at 0, these fall at 2.0, 2.5, 3.0, 3.5 and 4.0 s.
    /// </summary>
    const string FourColumns = "{\"column\":0,\"beat\":5},{\"column\":1,\"beat\":6},{\"column\":2,\"beat\":7},{\"column\":3,\"beat\":8},{\"column\":0,\"beat\":9,\"isCoin\":true}";

    [Fact]
    public void ALevelGradesPressesCountsCoinsAndEndsOnce()
    {
        Game.Boot();
        var kit = Play(9201, FourColumns);
        int gameOvers = 0;
        Level.onGameOver += success => gameOvers++;

        // No tile is due at 1.0 s, so this press costs 5 points.
        Press(1.0f, "K");
        Assert.Equal(-5, Pads.Score);
        var pad = Object.FindObjectsOfType<Pad>().First();
        // Pads fall at the kit speed: a pad's height above the perfect area divided by its time to
        // reach it gives 7.
        Assert.Equal(kit.Speed, (pad.transform.localPosition.y - PerfectArea.Instance.topOffset) / pad.TimeToPerfect, 2);
        Press(2.0f, "D");
        Assert.Equal("+ 10", Pads.precisionText.scoreText.text);
        Press(2.64f, "F");
        Press(3.5f, "K");
        Press(4.0f, "D");
        PlayTo(6);

        // Of the four tiles, two are perfect, one is a hit and one is missed, so the best perfect
        // ratio is 2 / 4 = 0.5.
        Assert.Equal(new[] { 20, 2, 1, 1, 1 }, new[] { Pads.Score, Pads.PerfectCount, Pads.HitCount, Pads.MissCount, Pads.CoinCount });
        Assert.Equal(1, PlayerPrefs.GetInt("coins"));
        Assert.Equal(1, gameOvers);
        Assert.Equal(20, kit.HighestScore);
        Assert.Equal(0.5f, kit.BestPerfectRatio);

        // A replay with no presses scores lower, and the saved bests stay as they were.
        Play(9201, FourColumns);
        PlayTo(6);
        Assert.True(Level.IsGameOver);
        Assert.Equal(20, kit.HighestScore);
        Assert.Equal(0.5f, kit.BestPerfectRatio);
    }

    [Fact]
    public void TheSpecialNeedsAFullMeterDoublesPointsAndBurnsOnlyWhilePlaying()
    {
        Game.Boot();
        Play(9202, "{\"column\":0,\"beat\":5},{\"column\":0,\"beat\":40}");
        var special = SpecialManager.Instance;

        // Space does nothing while the meter is empty.
        Host.Command("key Space");
        Assert.False(special.isSpecialActivated);
        special.Increment(1);
        Game.Frames(1);
        Assert.True(special.button.gameObject.activeSelf);
        Level.Pause();
        Host.Command("key Space");
        Assert.False(special.isSpecialActivated);
        Level.Resume();
        Host.Command("key Space");
        Assert.True(special.isSpecialActivated);
        Assert.True(Pads.HighlightPads);
        Assert.False(SpecialShadow.Instance.gameObject.activeSelf);
        Assert.Equal("x2", PerfectComboText.Instance.multiplierText.text);
        Assert.True(PerfectComboText.Instance.multiplierText.gameObject.activeSelf);

        // While the x2 multiplier is on, a perfect press scores 20 instead of 10.
        Press(2.0f, "D");
        Assert.Equal(20, Pads.Score);
        Level.Pause();
        // Eight seconds spent paused do not use up the special; six more seconds of play end it.
        Host.Wait(8, false);
        Assert.True(special.isSpecialActivated);
        Level.Resume();
        Host.Wait(6, false);
        Assert.False(special.isSpecialActivated);
        Assert.False(Pads.HighlightPads);
        Assert.True(SpecialShadow.Instance.gameObject.activeSelf);
        Assert.False(PerfectComboText.Instance.multiplierText.gameObject.activeSelf);
    }

    [Fact]
    public void CalibrationSuggestsTheAverageLatenessOfTheLastFiveTapsAndBoundsTheDelay()
    {
        Game.Boot();
        SceneManager.LoadScene("Calibration");
        Until(() => Level != null && !Level.IsInputLocked);
        var calibration = CalibrationSlider.Instance;
        Assert.Equal(0.285f, Level.MusicDelay);

        // Tutorial tiles: one a beat at 100 BPM from beat 4, columns K D F J in turn.
        var keys = new[] { "K", "D", "F", "J", "K", "D" };
        // Lateness in seconds for each press; the last five average 0.25 s.
        var lateness = new[] { 0.1f, 0.3f, 0.2f, 0.25f, 0.15f, 0.35f };
        for (int i = 0; i < 6; i++) Press(1.8f + 0.6f * i + lateness[i], keys[i]);
        // 0.625 is 0.25 s as a fraction of the 0.4 s upper bound checked below, give or take a
        // frame's timing.
        Assert.InRange(calibration.sugestionSlider.value, 0.625f - 0.06f, 0.625f + 0.06f);
        Assert.Equal(0, Pads.Score);

        var pad = Object.FindObjectsOfType<Pad>().First();
        float before = pad.TimeToPerfect;
        calibration.SetDelay(0.1f);
        // Lowering the delay from 0.285 to 0.1 brings a pad 0.185 s closer to perfect.
        Assert.Equal(before - 0.185f, pad.TimeToPerfect, 3);
        // Delays are clamped to the range 0 to 0.4 s.
        calibration.SetDelay(1);
        Assert.Equal("400ms", calibration.delayLabel.text);
        Assert.Equal(0.4f, Level.MusicDelay);
        calibration.SetDelay(-1);
        Assert.Equal(0, Level.MusicDelay);
    }
}
