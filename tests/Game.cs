using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Test helpers: a fresh data folder and engine for each test, the example's boot, frames, kit bundles.
public static class Game
{
    public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "spt-tests-" + Environment.ProcessId);

    public static void Reset()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", null);
        Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        Directory.CreateDirectory(DataDir);
        PlayerPrefs.DeleteAll();
    }

    public static void Boot()
    {
        Reset();
        Host.Boot();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Frame();
    }

    // Frames at about real speed until the condition holds (network replies come in between).
    public static void WaitFor(Func<bool> condition, float seconds = 10)
    {
        for (float t = 0; t < seconds && !condition(); t += Host.FrameTime) Host.Wait(Host.FrameTime);
        Assert.True(condition(), "condition not met in " + seconds + "s");
    }

    public static string Console(Action action)
    {
        var previous = System.Console.Out;
        var writer = new StringWriter();
        System.Console.SetOut(writer);
        try { action(); }
        finally { System.Console.SetOut(previous); }
        return writer.ToString();
    }

    public static GameObject Build<T>(Action<T> setup = null) where T : Component
    {
        GameObject go = null;
        Engine.Build(() =>
        {
            go = new GameObject(typeof(T).Name);
            var component = go.AddComponent<T>();
            if (setup != null) setup(component);
        });
        return go;
    }

    // A .kit bundle: "json" text and silent WAV layers of the given length.
    public static void WriteBundle(string path, string json, float seconds)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            Write(zip, "json", Encoding.UTF8.GetBytes(json));
            Write(zip, "back", Wav(seconds));
            Write(zip, "front", Wav(seconds));
        }
    }

    static void Write(ZipArchive zip, string name, byte[] data)
    {
        using (var stream = zip.CreateEntry(name).Open()) stream.Write(data, 0, data.Length);
    }

    static byte[] Wav(float seconds)
    {
        int rate = 8000, size = (int)(rate * seconds);
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + size); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate); w.Write((short)1); w.Write((short)8);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(size); w.Write(new byte[size]);
        return stream.ToArray();
    }
}
