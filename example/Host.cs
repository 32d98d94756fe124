// The Unity host's part: boots the game's persistent managers as its first scene would, registers
// the scene builders, runs the frame loop and feeds it input read from stdin.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public const float FrameTime = 1 / 60f;

    /// <summary>
    /// Reads commands until stdin closes, when ReadLine returns null, or until a line that trims to
    /// "quit". Empty replies are not printed, so commands that succeed quietly leave no blank lines
    /// in the output.
    /// </summary>
    public static void Main()
    {
        Boot();
        Console.WriteLine("Type commands (tap, down, up, key, type, slide, scroll, wait, scene, show, quit).");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string reply = Command(line);
            if (reply.Length > 0) Console.WriteLine(reply);
        }
    }

    /// <summary>
    /// The order matters. Scene builders must be registered before anything is loaded by name. The
    /// boot scene's managers then get one frame before "Menu" loads, and one more frame lets the
    /// menu's own components run before the first command.
    /// </summary>
    public static void Boot()
    {
        Scenes.Register();
        Engine.Build(Scenes.Boot);
        Frame();
        SceneManager.LoadScene("Menu");
        Frame();
    }

    public static void Frame() { Engine.Frame(FrameTime); }

    // Frames at about real speed, so that network replies come in between them.
    public static void Wait(float seconds, bool realTime = true)
    {
        // Runs about seconds / FrameTime frames. For "wait 0.5", t goes 0, 1/60, 2/60 … while
        // below 0.5, which is about 30 frames. With realTime on, each frame is followed by a 15 ms
        // sleep.
        for (float t = 0; t < seconds; t += FrameTime)
        {
            Frame();
            if (realTime) Thread.Sleep(15);
        }
    }

    /// <summary>
    /// Searches every descendant of every root. When names repeat, LastOrDefault keeps the last
    /// match in the order Engine.Roots and GetComponentsInChildren yield them. Returns null when
    /// nothing has that name.
    /// </summary>
    public static GameObject Find(string name)
    {
        return Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).LastOrDefault(g => g.name == name);
    }

    public static string Command(string line)
    {
        // Splits into at most three parts: verb, arg and rest. Rest keeps its inner spaces, so
        // "type Name John Smith" puts "John Smith" into the field named Name.
        var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return string.Empty;
        string verb = parts[0];
        string arg = parts.Length > 1 ? parts[1] : string.Empty;
        string rest = parts.Length > 2 ? parts[2] : string.Empty;
        // Rejoins arg and rest for pointer verbs, so names with spaces still work, e.g. "tap Main
        // Camera" looks up "Main Camera".
        if (verb == "tap" || verb == "down" || verb == "up") arg = (arg + " " + rest).Trim();
        if (verb == "show") return Show();
        // wait takes its number from arg ("wait 2"). slide and scroll take it from rest ("slide
        // PreviewSlider 0.5"). Invariant culture means the decimal separator is always '.'. For
        // other verbs, value stays 0.
        string number = verb == "wait" ? arg : rest;
        float value = 0;
        if ((verb == "wait" || verb == "slide" || verb == "scroll") && !float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return "Not a number: '" + number + "'.";
        if (verb == "wait") { Wait(value); return string.Empty; }
        // Loads by name and runs one frame so the new scene's objects exist before the next
        // command.
        if (verb == "scene") { SceneManager.LoadScene(arg); Frame(); return string.Empty; }
        if (verb == "key")
        {
            KeyCode key;
            // Case-insensitive, so "key d" gives KeyCode.D.
            if (!Enum.TryParse(arg, true, out key)) return "No key " + arg;
            Input.Press(key);
            Frame();
            return string.Empty;
        }
        // Every verb not handled above needs a target. An unknown verb naming something absent is
        // therefore reported as a missing object, not as an unknown command.
        var target = Find(arg);
        if (target == null) return "Nothing named '" + arg + "' is on the screen.";
        switch (verb)
        {
            case "tap":
                var button = target.GetComponent<Button>();
                // A Button is clicked only through onClick, and only while interactable. An object
                // without a Button gets a pointer down followed by a pointer up instead.
                if (button != null) { if (button.interactable) button.onClick.Invoke(); else return arg + " is not interactable."; }
                else { Pointer(target, true); Pointer(target, false); }
                break;
            case "down": Pointer(target, true); break;
            case "up": Pointer(target, false); break;
            case "type": target.GetComponent<InputField>().text = rest; break;
            case "slide": target.GetComponent<Slider>().value = value; break;
            case "scroll":
                var scroll = target.GetComponent<ScrollRect>();
                // Sets the content to x 0 and y value, then raises onValueChanged with that
                // position so listeners react as they would to a drag.
                scroll.content.anchoredPosition = new Vector2(0, value);
                scroll.onValueChanged.Invoke(scroll.content.anchoredPosition);
                break;
            default: return "Unknown command " + verb;
        }
        // One frame after the action lets its effects run before the next "show".
        Frame();
        return string.Empty;
    }

    /// <summary>
    /// Calls the handler on each component of the target itself, not its children, with a fresh
    /// PointerEventData each time.
    /// </summary>
    static void Pointer(GameObject target, bool down)
    {
        foreach (var c in target.GetComponents())
        {
            if (down && c is IPointerDownHandler d) d.OnPointerDown(new PointerEventData());
            if (!down && c is IPointerUpHandler u) u.OnPointerUp(new PointerEventData());
        }
    }

    /// <summary>
    /// Collects components including inactive children, then keeps only those whose gameObject is
    /// go.
    /// </summary>
    static Component[] GetComponents(this GameObject go) { return go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go).ToArray(); }

    // The screen as text: each active object with its texts, values and states.
    public static string Show()
    {
        var text = new StringBuilder("Scene: " + SceneManager.GetActiveScene().name + "\n");
        foreach (var root in Engine.Roots.Where(r => r.activeSelf)) Describe(root, 0, text);
        foreach (var label in Engine.GuiLabels) text.Append("[GUI] " + label + "\n");
        return text.ToString().TrimEnd();
    }

    static void Describe(GameObject go, int depth, StringBuilder text)
    {
        var parts = go.GetComponents().Select(Describe).Where(s => s != null).ToList();
        // A root is printed only if one of its components describes itself, but its children are
        // always printed one level in. For example, the Menu canvas has nothing describable, while
        // "  MenuScroll" still appears with a two-space indent.
        if (parts.Count > 0 || depth > 0) text.Append(new string(' ', depth * 2) + go.name + (parts.Count > 0 ? ": " + string.Join(", ", parts) : string.Empty) + "\n");
        for (int i = 0; i < go.transform.childCount; i++)
        {
            var child = go.transform.GetChild(i).gameObject;
            // Uses activeSelf, so an inactive child hides its whole subtree.
            if (child.activeSelf) Describe(child, depth + 1, text);
        }
    }

    /// <summary>
    /// Reports only when the grade label is empty and the points label has text; otherwise returns
    /// null. The colour is then compared to the perfect, miss and hit-nothing colours on r, g and
    /// b, ignoring alpha, with exact float equality. Any other colour is "hit".
    /// </summary>
    static string Grade(PrecisionText text)
    {
        var color = text.precisionText.color;
        Func<Color, bool> same = other => other.r == color.r && other.g == color.g && other.b == color.b;
        if (text.precisionText.text.Length > 0 || text.scoreText.text.Length == 0) return null;
        return same(text.perfectColor) ? "perfect" : same(text.missColor) ? "miss" : same(text.hitNothingColor) ? "hit nothing" : "hit";
    }

    /// <summary>
    /// The first matching test wins. An Image is reported only when disabled. AudioManager and
    /// AdsManager count only when they are the Instance, so other copies such as SceneAudio return
    /// null.
    /// </summary>
    static string Describe(Component c)
    {
        if (c is Text t) return "\"" + t.text + "\"";
        if (c is TMPro.TMP_Text tmp) return "\"" + tmp.text + "\"";
        if (c is InputField input) return "input \"" + input.text + "\"" + (input.interactable ? string.Empty : " (locked)");
        if (c is Slider slider) return "slider " + slider.value.ToString("0.00", CultureInfo.InvariantCulture) + (slider.interactable ? string.Empty : " (disabled)");
        if (c is Button button) return "button" + (button.interactable ? string.Empty : " (disabled)");
        if (c is Image image && !image.enabled) return "hidden";
        if (c is PrecisionText grade) return Grade(grade);
        if (c is ImageProgress imageProgress) return imageProgress.Progress + "/5";
        if (c is AudioManager audio && audio == AudioManager.Instance) return (audio.IsPlaying(AudioManager.BACKGROUND_TRACK) ? "music playing" : "music stopped") + (audio.IsSystemSoundMuted ? ", muted" : string.Empty);
        if (c is AdsManager ads && ads == AdsManager.Instance) return ads.IsBannerVisible ? "ad banner shown" : "ad banner hidden";
        if (c is AdBannerManager manager)
        {
            // Reads AdBannerManager's non-public bannerView field by reflection. A null field
            // reads as hidden.
            var banner = (GoogleMobileAds.Api.BannerView)typeof(AdBannerManager).GetField("bannerView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(manager);
            return banner != null && banner.IsVisible ? "ad banner shown" : "ad banner hidden";
        }
        if (c is PadsManager pads) return string.Format("score {0}, perfect {1}, hit {2}, miss {3}, coins {4}", pads.Score, pads.PerfectCount, pads.HitCount, pads.MissCount, pads.CoinCount);
        if (c is LevelController level) return string.Format(CultureInfo.InvariantCulture, "time {0:0.00}s{1}{2}", level.LevelTime, level.IsPaused ? ", paused" : string.Empty, level.IsGameOver ? ", GAME OVER" : string.Empty);
        if (c is Pad pad) return string.Format(CultureInfo.InvariantCulture, "{0} in {1:0.00}s at y {2:0.00}", pad.tile.isCoin ? "coin" : "pad", pad.TimeToPerfect, pad.transform.localPosition.y);
        if (c is TrackColumn column) return string.Format(CultureInfo.InvariantCulture, "column at x {0:0.00}", column.transform.localPosition.x);
        if (c is MusicPreviewSlider preview) return preview.IsInteractable ? "music loaded" : "music loading";
        if (c is SpecialProgress progress) return string.Format(CultureInfo.InvariantCulture, "special {0:0.00}{1}", progress.Progress, progress.isCompleted ? " (full)" : string.Empty);
        return null;
    }
}
