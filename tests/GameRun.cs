using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game started in-process on the stand-in host, as Program does, with its own data folder:
/// send the player's commands, run frames, read the components.
/// </summary>
public sealed class GameRun : IDisposable
{
    public readonly string DataDir;
    public readonly List<string> Output = new List<string>();
    public readonly List<string> Log = new List<string>();

    public GameRun(object prefs = null, string dataDir = null)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "tts-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("TTS_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("TTS_SEED", "7");
        if (prefs != null)
        {
            File.WriteAllText(Path.Combine(DataDir, "playerprefs.json"), JObject.FromObject(prefs).ToString());
        }
        Host.Out = Output.Add;
        Host.Log = Log.Add;
        Host.Reset();
        Host.Boot(Scenes.Table);
    }

    public string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    /// <summary>Runs player commands, one a line; a command that can't be carried out fails the test.</summary>
    public void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            int before = Output.Count;
            bool ok = Player.Execute(command);
            Assert.True(ok, command + ": " + string.Join(" ", Output.Skip(before)));
        }
    }

    public void Wait(float seconds)
    {
        Host.Wait(seconds);
    }

    /// <summary>Waits in steps until the scene is loaded.</summary>
    public void WaitForScene(string scene, float limit = 15f)
    {
        for (float t = 0; t < limit && Scene != scene; t += 0.5f) Host.Wait(0.5f);
        Assert.Equal(scene, Scene);
        Host.Wait(0.1f);
    }

    public T Get<T>() where T : Component
    {
        T found = Host.roots.SelectMany(r => r.GetComponentsInChildren<T>()).FirstOrDefault();
        Assert.NotNull(found);
        return found;
    }

    /// <summary>The active components of a type, in scene order.</summary>
    public T[] All<T>() where T : Component
    {
        return Host.SceneRoots().Where(r => r.activeInHierarchy).SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();
    }

    public string Show()
    {
        int before = Output.Count;
        Player.Show();
        return string.Join("\n", Output.Skip(before));
    }

    public bool Logged(string part)
    {
        return Log.Any(l => l.Contains(part));
    }

    /// <summary>Quits as the player does and starts again on the same data folder.</summary>
    public GameRun Restart()
    {
        Host.Quit();
        return new GameRun(null, DataDir);
    }

    /// <summary>Set by a test whose mistake makes the game log an exception.</summary>
    public bool ExceptionExpected;

    public void Dispose()
    {
        string exception = Log.FirstOrDefault(l => l.StartsWith("Exception"));
        Assert.True(ExceptionExpected || exception == null, exception);
        Host.Reset();
        Environment.SetEnvironmentVariable("TTS_DATA_DIR", null);
    }
}
