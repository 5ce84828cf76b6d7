using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a player does, turned into input for the engine stand-in: waiting, clicking a UI button,
/// tapping and dragging at world points, tilting the device and pressing a key.
/// </summary>
public class Player
{
    public float FrameTime = 1f / 60f;

    /// <summary>Each frame of a drag moves the pointer this far, in world units.</summary>
    const float DragStep = 0.25f;

    public void Wait(float seconds) => Host.Run(seconds, FrameTime);

    /// <summary>Invokes an active button's onClick, as a press on it would; a button that is not
    /// interactable does nothing.</summary>
    public string Click(string name)
    {
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase));
        if (button == null) return "no button " + name;
        if (!button.interactable) return name + " is not interactable";
        button.onClick.Invoke();
        Host.Frame(FrameTime);
        return null;
    }

    /// <summary>Presses at a world point, holds for a tenth of a second and lets go.</summary>
    public void Tap(float x, float y)
    {
        MoveTo(x, y);
        Host.SetMouseButton(0, true);
        Wait(0.1f);
        Release();
    }

    /// <summary>Presses at the first point, moves to the second a step a frame and lets go.</summary>
    public void Drag(float x1, float y1, float x2, float y2)
    {
        MoveTo(x1, y1);
        Host.SetMouseButton(0, true);
        Host.Frame(FrameTime);
        int steps = Math.Max(1, (int)Math.Ceiling(Vector2.Distance(new Vector2(x1, y1), new Vector2(x2, y2)) / DragStep));
        for (int i = 1; i <= steps; i++)
        {
            MoveTo(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
            Host.Frame(FrameTime);
        }
        Release();
    }

    /// <summary>Lets go, then lifts the finger off the screen: a touch screen has no pointer that
    /// stays over a candy, so the next touch enters whatever is under it.</summary>
    void Release()
    {
        Host.SetMouseButton(0, false);
        Host.Frame(FrameTime);
        Host.SetMousePosition(new Vector3(-10000, -10000, 0));
        Host.Frame(FrameTime);
    }

    public void Tilt(float x, float y) => Host.SetAcceleration(new Vector3(x, y, 0));

    /// <summary>Holds the key for one frame.</summary>
    public void Key(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.Frame(FrameTime);
        Host.SetKey(key, false);
        Host.Frame(FrameTime);
    }

    static void MoveTo(float x, float y)
    {
        var cam = Camera.main;
        Host.SetMousePosition(cam ? cam.WorldToScreenPoint(new Vector3(x, y, 0)) : new Vector3(x, y, 0));
    }
}
