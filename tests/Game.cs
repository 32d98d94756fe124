using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Test helpers: a fresh data folder and engine for each test, the example's boot, frames, kit bundles.
public static class Game
{
    /// <summary>
    /// One folder per test process, so test runs on the same machine at the same time do not share
    /// data.
    /// </summary>
    public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "spt-tests-" + Environment.ProcessId);

    public static void Reset()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", null);
        Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
        // Reset clears this, so StartServer has to come after Reset or Boot. Without it, requests
        // go to the URLs the game builds itself.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        // Removing and recreating the folder drops every file an earlier test saved.
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        Directory.CreateDirectory(DataDir);
        PlayerPrefs.DeleteAll();
        ForgetStore();
        // A new device: the store's receipts of earlier tests' purchases are gone.
        ((System.Collections.IDictionary)typeof(UnityEngine.Purchasing.UnityPurchasing).GetField("receipts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
    }

    // The store connection is static in IAPManager: a new process starts without it.
    static void ForgetStore()
    {
        typeof(IAPManager).GetField("m_StoreController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    // A new start of the game on the same device: saved data stays.
    public static void Restart()
    {
        Engine.Reset();
        ForgetStore();
        Host.Boot();
    }

    public static void Boot()
    {
        Reset();
        Host.Boot();
    }

    // The backend stand-in, fresh, on a free loopback port; the game's requests go to it.
    public static HttpListener StartServer()
    {
        // Port 0 lets the system pick a free port. The probe is closed so that the backend can
        // bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // The test host holds the few pool threads a small machine starts with; the replies need their own.
        System.Threading.ThreadPool.SetMinThreads(16, 16);
        var server = BackendServer.Start(port);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
        return server;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Frame();
    }

    // Frames at about real speed until the condition holds (network replies come in between).
    public static void WaitFor(Func<bool> condition, float seconds = 10)
    {
        // The condition is checked once more after the loop, so the failure message reflects its
        // final state.
        for (float t = 0; t < seconds && !condition(); t += Host.FrameTime) Host.Wait(Host.FrameTime);
        Assert.True(condition(), "condition not met in " + seconds + "s");
    }

    public static string Console(Action action)
    {
        var previous = System.Console.Out;
        var writer = new StringWriter();
        System.Console.SetOut(writer);
        // The previous writer is restored even when the action throws, so later output still
        // reaches the console.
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

    // A .kit bundle as the kit storage builds it.
    public static void WriteBundle(string path, string json, float seconds)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, BackendServer.Bundle(json, seconds));
    }
}
