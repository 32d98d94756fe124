/*
 * Checks scene navigation and the transition into a level, translation lookups and formatting, and
 * the sound setting surviving a restart, each on a freshly booted game.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    [Fact]
    public void NavigationPushesPopsAndGoesThroughTheTilesTransition()
    {
        Game.Boot();
        SceneNavigation.Show("Menu");
        Game.Frames(2);
        Assert.Equal("Menu", Scene);

        Host.Command("tap Kits");
        Game.Frames(2);
        Assert.Equal("Kits", Scene);

        // Escape goes back one scene; a non-numeric wait returns an error message instead of
        // waiting.
        Host.Command("key Escape");
        Game.Frames(2);
        Assert.Equal("Menu", Scene);
        Assert.Equal("Not a number: 'x'.", Host.Command("wait x"));

        // Popping at Menu leaves Menu showing.
        SceneNavigation.Pop();
        Game.Frames(2);
        Assert.Equal("Menu", Scene);

        var kit = new Kit { Id = 9101, Name = "Nav", BPM = 120 };
        Game.WriteBundle(kit.AssetBundlePath, "{\"tiles\":[{\"column\":0,\"beat\":9}]}", 5);
        MainManager.Instance.CurrentKit = kit;
        SceneManager.LoadScene("MusicPreview");
        Game.Frames(2);
        Host.Command("tap Play");
        var canvas = Object.FindObjectOfType<TransitionCanvasController>();
        Assert.NotNull(canvas);
        // The transition keeps MusicPreview up past 1.4 s and has switched to the game scene by
        // 1.7 s, with the Finish trigger fired.
        Host.Wait(1.4f, false);
        Assert.Equal("MusicPreview", Scene);
        Host.Wait(0.3f, false);
        Assert.Equal("game", Scene);
        Assert.Contains("Finish", canvas.TransitionAnimator.triggers);
    }

    [Fact]
    public void TranslationsFindKeysFormatArgumentsAndReportMissingKeys()
    {
        Game.Boot();
        Assert.Equal("Kits", LanguageManager.GetTranslatedText("app_menu_kits"));
        // A missing key gives this fixed text rather than the key itself.
        Assert.Equal("Translation key not found!", LanguageManager.GetTranslatedText("no_such_key"));

        var text = Game.Build<UnityEngine.UI.Text>().AddComponent<TranslateText>();
        text.TranslationKey = "app_get_coins_reward";
        text.TextTransformation = TranslateText.Transformation.UpperCase;
        text.arguments = new[] { "25" };
        text.UpdateText();
        // The argument fills in the reward text and the transformation puts it in upper case.
        Assert.Equal("+25 COINS", text.GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void ANewInstallHasSoundAndTheSettingsSwitchMutesItAcrossARestart()
    {
        Game.Boot();
        var audio = AudioManager.Instance;
        // A new install starts unmuted, with the background track playing.
        Game.WaitFor(() => audio.IsPlaying(AudioManager.BACKGROUND_TRACK));
        audio.PlayEffect(AudioManager.COIN);
        Assert.True(audio.IsPlaying(AudioManager.COIN));

        Host.Command("tap Settings");
        Game.WaitFor(() => Host.Find("Sounds") != null);
        Host.Frame();
        Assert.Equal("Sounds", Host.Find("SoundsLabel").GetComponent<UnityEngine.UI.Text>().text);
        Host.Command("tap Sounds");
        Assert.True(audio.IsSystemSoundMuted);
        Assert.False(audio.IsPlaying(AudioManager.BACKGROUND_TRACK));
        // The mute is saved: after a restart it still holds and effects stay silent.
        Game.Restart();
        Host.Wait(0.5f);
        Assert.True(AudioManager.Instance.IsSystemSoundMuted);
        AudioManager.Instance.PlayEffect(AudioManager.COIN);
        Assert.False(AudioManager.Instance.IsPlaying(AudioManager.COIN));
        Assert.False(AudioManager.Instance.IsPlaying(AudioManager.BACKGROUND_TRACK));
    }
}
