using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine stand-in afresh: no objects, no time, a new data folder, the game's
/// scenes registered and the game's shared state new, as when the app starts.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly Player player = new Player();
    readonly string data = Path.Combine(Path.GetTempPath(), "candy-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Reset();
        Host.SetDataFolder(data);
        C_manager_kandi.Inst = new C_manager_kandi();
        GameScenes.Register();
    }

    public void Dispose()
    {
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    protected static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>The sounds played from the given index on.</summary>
    protected static string[] SoundsFrom(int index) => Host.Sounds.Skip(index).ToArray();

    /// <summary>Loads a scene and runs its first frame, in which the scripts start.</summary>
    protected void Open(string scene)
    {
        Host.LoadScene(scene);
        Host.Frame(player.FrameTime);
    }

    /// <summary>Runs frames until the condition holds; false if it never did within the time.</summary>
    protected bool WaitFor(Func<bool> condition, float seconds = 30)
    {
        for (float t = 0; t < seconds && !condition(); t += player.FrameTime) Host.Frame(player.FrameTime);
        return condition();
    }

    protected static void NoScriptErrors() => Assert.Empty(Host.Errors);

    /// <summary>Starts a scene built by a test itself, as a scene file would make it.</summary>
    protected static void Build(Action scene, string name = "test")
    {
        Host.RegisterScene(name, scene);
        Host.LoadScene(name);
    }
}
