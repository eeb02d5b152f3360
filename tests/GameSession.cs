using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Com.SelteTro.Loaded8s;
using Loaded8sServer;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A start of the program as the example host makes it (server stand-in on 127.0.0.1, the
/// example's scenes, build index 0), in a fresh player-data folder; frames run on demand.
/// </summary>
public sealed class GameSession : IDisposable
{
    public readonly StandInServer server = new StandInServer();
    public readonly Example.Host host = new Example.Host();
    public readonly string dataPath = Path.Combine(Path.GetTempPath(), "l8-tests-" + Guid.NewGuid().ToString("N"));

    public GameSession(bool start = true)
    {
        server.Start();
        WWW.apiBaseUrl = server.ApiUrl;
        Application.persistentDataPath = dataPath;
        if (start) Restart();
    }

    /// <summary>A new start of the program on the same server and player data.</summary>
    public void Restart()
    {
        Engine.Shutdown();
        ClearStatics();
        Example.Player.RegisterScenes();
        SceneManager.LoadScene(0);
    }

    /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
    public void RunUntil(Func<bool> condition, float seconds = 20f, string what = null)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > end) throw new TimeoutException("Timed out waiting for " + (what ?? "the condition"));
            Step();
        }
    }

    /// <summary>A frame; frames run faster than real time except while a request is under way.</summary>
    void Step()
    {
        host.Step();
        Thread.Sleep(WWW.inFlight > 0 ? (int)(Engine.FrameTime * 1000) : 1);
    }

    /// <summary>Runs the given number of frames.</summary>
    public void Run(int frames)
    {
        for (int i = 0; i < frames; i++) Step();
    }

    public static GameObject Find(string name) { return Example.Host.Find(name); }

    /// <summary>A private field of the object, as the scripts hold it.</summary>
    public static object Field<T>(T o, string name)
    {
        return typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    /// <summary>A click on the active object of that name, as the host's "click" does.</summary>
    public void Click(string name)
    {
        if (!host.Run("click " + name)) throw new InvalidOperationException();
    }

    public void Dispose()
    {
        Engine.Shutdown();
        ClearStatics();
        server.Dispose();
        WWW.apiBaseUrl = null;
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }

    /// <summary>The statics a new process would start without: the scripts' singletons, the
    /// Toolbox and the loaded player data.</summary>
    static void ClearStatics()
    {
        foreach (Type type in typeof(GameController).Assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition) continue;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsInitOnly || f.IsLiteral) continue;
                Type t = f.FieldType;
                if (typeof(UnityEngine.Object).IsAssignableFrom(t) || t == type || (type == typeof(Toolbox) && t.IsInterface))
                    f.SetValue(null, null);
            }
        }
    }
}
