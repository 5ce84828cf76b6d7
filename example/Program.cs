using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: a console program that does the Unity host's part. It registers the game's scenes,
/// starts at MainMenu and runs the game, one command a line from standard input:
///   wait SECONDS | click BUTTON | tap X Y | drag X1 Y1 X2 Y2 | tilt X Y | key escape
///   show | hard on|off | quit
/// Options: --data FOLDER (where PlayerPrefs are kept), --fps N (frames a second, 60 by default).
/// </summary>
public static class Program
{
    static int soundsShown;

    public static int Main(string[] args)
    {
        var player = new Player();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") Host.SetDataFolder(args[i + 1]);
            else if (args[i] == "--fps") player.FrameTime = 1f / float.Parse(args[i + 1], CultureInfo.InvariantCulture);
            else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
        }
        GameScenes.Register();
        Host.SceneLoaded += name => Console.WriteLine("== scene " + name);
        Host.LoadScene("MainMenu");

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                if (!Run(player, words)) break;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + line.Trim());
            }
        }
        if (Host.QuitRequested) Console.WriteLine("application quit");
        return 0;
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static bool Run(Player player, string[] w)
    {
        switch (w[0])
        {
            case "wait": player.Wait(F(w[1])); break;
            case "click": Report(player.Click(w[1])); break;
            case "tap": player.Tap(F(w[1]), F(w[2])); break;
            case "drag": player.Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4])); break;
            case "tilt": player.Tilt(F(w[1]), F(w[2])); break;
            case "key": player.Key(Enum.Parse<KeyCode>(w[1], true)); break;
            case "hard": C_manager_kandi.Inst.hardMode = w[1] == "on"; break;
            case "show": Show(); break;
            case "quit": return false;
            default: Console.WriteLine("? " + string.Join(" ", w)); break;
        }
        return true;
    }

    static bool Shown(Transform sprite)
    {
        var renderer = sprite.GetComponent<SpriteRenderer>();
        return renderer.enabled && renderer.color.a > 0;
    }

    static void Report(string problem)
    {
        if (problem != null) Console.WriteLine(problem);
    }

    /// <summary>What the player would see and hear: the scene, its texts, the candies in a machine
    /// (a * after one whose glow or ring is shown), the link lines drawn, the saved progress and the
    /// sounds played since the last show.</summary>
    static void Show()
    {
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name + (C_manager_kandi.Inst.hardMode ? " (hard)" : " (easy)")
            + (C_manager_kandi.Inst.lowGraphen ? ", low graphics" : ""));
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            Console.WriteLine("text " + text.name + ": " + text.text);
        var candies = GameObject.Find("allCandys");
        if (candies != null)
            Console.WriteLine("candies: " + string.Join(" ", Enumerable.Range(0, candies.transform.childCount).Select(i => candies.transform.GetChild(i))
                .Select(c => c.name + (Shown(c.GetChild(1)) || Shown(c.GetChild(2)) ? "*" : "") + c.position.ToString())));
        foreach (var line in UnityEngine.Object.FindObjectsOfType<LineRenderer>().Where(l => l.GetPosition(0) != l.GetPosition(1)))
            Console.WriteLine("line " + line.name + ": " + line.GetPosition(0) + " - " + line.GetPosition(1));
        var saved = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        Console.WriteLine("saved: " + (File.Exists(saved) ? string.Join(" ", File.ReadAllLines(saved)) : "nothing"));
        Console.WriteLine("sounds: " + string.Join(" ", Host.Sounds.Skip(soundsShown)));
        soundsShown = Host.Sounds.Count;
    }
}
