/*
 * Each test builds a scene from a few objects with Build, Make and Set, then drives it with the
 * simulated player's Wait, Tap and Key. It checks positions, animator parameters, recorded sounds
 * and the current scene name. Map fills the shared fields cam, mama, peppa and lollipops inside
 * its build callback, so the map tests can read them once Build returns. The screen-helper tests
 * each attach one component and check what it changes. The camera-aspect case resizes the host
 * screen and always puts 1920x1080 back afterwards.
 */
using System;
using FenveFen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScenes;
using static Pieces;

/// <summary>
/// The map (C_game_2) with its speaking characters (SpeakManager, C_anim,
/// PersonScript), and the screen helpers, each built with the few objects it needs.
/// </summary>
public class MapAndScreenTests : GameTest
{
    // ---- map and speakers ----

    GameObject cam, mama, peppa;
    /// <summary>
    /// Filled by Map in order lollipop_1 to lollipop_5; index i is the piece wired to the map field
    /// "lollipop_" + (i + 1).
    /// </summary>
    GameObject[] lollipops;

    /// <summary>The map: C_game_2 on "Skripts" with mama, Peppa, the camera, five lollipops off
    /// the board, five machines named Torg_mat_N with colliders, and the exit sign.</summary>
    void Map(int lastOpened, Action more = null)
    {
        // Set before Build, so the value is already in place when the map's scripts start.
        C_manager_kandi.Inst.lastOpenedCandymat = lastOpened;
        Build(() =>
        {
            cam = MainCamera().gameObject;
            var map = Make("Skripts").AddComponent<C_game_2>();
            mama = Make("mama", null, -6, -2);
            mama.AddComponent<Animator>();
            peppa = Make("peppa", null, -7, -2);
            Set(map, "mama", mama);
            Set(map, "peppa", peppa);
            Set(map, "Maincamera", cam);
            lollipops = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                // Every lollipop starts off the board at (3, -4), the position the tests check for
                // a piece that has not moved yet.
                Set(map, "lollipop_" + (i + 1), lollipops[i] = Make("lollipop_" + (i + 1), null, 3, -4));
                // Machines stand at x = -4 + 2.5i, which gives -4, -1.5, 1, 3.5 and 6, all at y 1,
                // each with a 2x3 collider.
                var machine = Make("Torg_mat_" + (i + 1), null, -4 + 2.5f * i, 1);
                machine.AddComponent<BoxCollider2D>().size = new Vector2(2, 3);
                // Only the first machine is wired under its plain name; for example, i = 2 sets
                // the field "Torg_mat_3n" to the object named "Torg_mat_3".
                Set(map, i == 0 ? "Torg_mat_1" : "Torg_mat_" + (i + 1) + "n", machine);
            }
            Make("exit", null, 7, 4).AddComponent<BoxCollider2D>();
            // Runs inside the build callback after the map objects exist, so the extra components
            // can refer to mama and peppa.
            more?.Invoke();
        }, "game_2");
    }

    [Fact]
    public void MapPlacesTheLollipops_MovesTheNewest_Pans_OpensAClickedMachine()
    {
        // With 3, the first two lollipops are already on the board at 0.1 s, and the third only
        // moves after the camera's first pan.
        Map(3);
        player.Wait(0.1f);
        Near(new Vector3(-3.6f, 0, -10), cam.transform.position);
        Near(new Vector3(2.29f, 4, 0), lollipops[0].transform.position);
        Near(new Vector3(1.91f, 4, 0), lollipops[1].transform.position);
        Assert.Equal(1, mama.GetComponent<Animator>().GetInteger("anim_sost"));
        player.Wait(1.8f);
        Near(new Vector3(3, -4, 0), lollipops[2].transform.position);
        player.Wait(2);
        // At 3.9 s the camera is still at -3.6; by 6.3 s it has panned to 3.7.
        Assert.Equal(-3.6f, cam.transform.position.x, 3);
        player.Wait(0.4f);
        Near(new Vector3(1.2f, 4, 0), lollipops[2].transform.position);
        Near(new Vector3(3, -4, 0), lollipops[3].transform.position);
        player.Wait(2);
        Assert.Equal(3.7f, cam.transform.position.x, 3);

        // The point (1, 1) is the centre of the third machine (x = -4 + 2.5 * 2), inside its 2x3
        // collider.
        player.Tap(1, 1);   // Torg_mat_3
        Assert.Equal("Torg_mat_3", Scene);
        NoScriptErrors();
    }

    [Fact]
    public void MapExitSignAndBackGoToTheMenu_AClickOnNothingStays()
    {
        Map(1);
        player.Wait(0.1f);
        // (0, -4) hits no collider, so the scene must stay the map.
        player.Tap(0, -4);
        Assert.Equal("game_2", Scene);
        player.Tap(7, 4);
        Assert.Equal("MainMenu", Scene);

        Map(1);
        // Escape is a second route back to the menu besides the exit sign.
        player.Key(KeyCode.Escape);
        Assert.Equal("MainMenu", Scene);
        NoScriptErrors();
    }

    [Fact]
    public void SpeakManagerSpeaksForTheClip_OrTheWholeListWithItsPauses_ThenSetsEnd()
    {
        Build(() =>
        {
            Make("SpeakManager").AddComponent<SpeakManager>();
            peppa = Make("Peppa");
            peppa.AddComponent<Animator>();
        });
        var speaker = SpeakManager.instance;
        var speaking = peppa.GetComponent<Animator>();
        // The waits straddle the clip's end: 0.1 s before it Peppa still speaks and end is false,
        // and 0.1 s after it both have flipped.
        float clip = AudioController.GetSoundsLength("hp-2");
        speaker.PlayPhrase("hp-2", peppa);
        player.Wait(clip - 0.1f);
        Assert.Equal(new[] { "hp-2" }, SoundsFrom(0));
        Assert.True(speaking.GetBool("speak"));
        Assert.False(speaker.end);
        player.Wait(0.2f);
        Assert.False(speaking.GetBool("speak"));
        Assert.True(speaker.end);

        // The "|| 1.5" entry is a 1.5 s pause, so hp-4 starts at first + 1.5; the checks at first
        // + 1.3 and first + 1.7 fall on either side of that.
        var phrase = new[] { "hp-3", "|| 1.5", "hp-4" };
        float first = AudioController.GetSoundsLength("hp-3"), all = AudioController.GetSoundsLength(phrase);
        speaker.PlayPhrase(phrase, 0, peppa);
        player.Wait(first + 1.3f);
        Assert.Equal(new[] { "hp-2", "hp-3" }, SoundsFrom(0));
        player.Wait(0.4f);
        Assert.Equal(new[] { "hp-2", "hp-3", "hp-4" }, SoundsFrom(0));
        // The total waited is first + 1.7 + (all - first - 1.9) = all - 0.2, so speaking is
        // checked 0.2 s before the list ends and again 0.2 s after.
        player.Wait(all - first - 1.9f);
        Assert.True(speaking.GetBool("speak"));
        Assert.False(speaker.end);
        player.Wait(0.4f);
        Assert.False(speaking.GetBool("speak"));
        Assert.True(speaker.end);
        NoScriptErrors();
    }

    [Fact]
    public void AnimEventsStopSpeaking_TurnPeppa_Step_EndInTheTargetScene()
    {
        GameObject stars = null;
        Map(1, () =>
        {
            peppa.transform.rotation = Quaternion.Euler(0, 0, 40);
            var anim = mama.AddComponent<C_anim>();
            anim.target = Scenes.MainMenu;
            anim.partikl = stars = Make("Stars");
            Make("Fader").AddComponent<Fader>();
            // Events on mama's "talk" clip fire at these times once the clip plays, so the check
            // at 0.4 s sees the first three and the one at 0.6 s sees MamaEndCpich.
            foreach (var (method, time) in new[] { ("FootStepsSound", 0.1f), ("peppa_loop_vitr", 0.2f), ("anim_sost_0", 0.3f), ("MamaEndCpich", 0.5f) })
                Host.AddAnimationEvent(mama.GetComponent<Animator>(), "talk", method, time);
        });
        var animator = mama.GetComponent<Animator>();
        player.Wait(0.1f);
        Assert.False(stars.activeSelf);
        animator.SetBool("speak", true);
        animator.Play("talk");
        player.Wait(0.4f);
        // By now the footstep sound has been recorded, Peppa's 40° tilt is undone and speak is
        // cleared.
        Assert.Equal(new[] { "idet" }, SoundsFrom(0));
        Near(Vector3.zero, peppa.transform.eulerAngles);
        Assert.False(animator.GetBool("speak"));
        player.Wait(0.2f);
        Assert.True(stars.activeSelf);
        // The scene only changes to anim.target, MainMenu, after the stars have shown.
        player.Wait(2.5f);   // 2 s, then the Fader's 0.8 s
        Assert.Equal("game_2", Scene);
        player.Wait(0.5f);
        Assert.Equal("MainMenu", Scene);
        NoScriptErrors();
    }

    [Fact]
    public void PersonJoyTriggersJoyAndSaysItsLine()
    {
        PersonScript person = null;
        Build(() =>
        {
            var go = Make("Peppa");
            var animator = go.AddComponent<Animator>();
            person = go.AddComponent<PersonScript>();
            person.joyTextSrc = go.AddComponent<AudioSource>();
            person.joyText = Resources.Load<AudioClip>("Voices/Russian/hp-27");
            // AnimationEnd fires at 1 s into "joy"; that clears isAnimating, which is why the
            // check waits 1.1 s.
            Host.AddAnimationEvent(animator, "joy", "AnimationEnd", 1);
        });
        player.Wait(0.1f);
        person.Joy();
        Assert.True(person.GetComponent<Animator>().GetBool("joy"));
        Assert.True(person.isAnimating);
        Assert.Equal(new[] { "hp-27" }, SoundsFrom(0));
        player.Wait(1.1f);
        Assert.False(person.isAnimating);
        NoScriptErrors();
    }

    // ---- screen helpers ----

    [Theory]
    [InlineData(1920, 1080, 5f, false)]
    [InlineData(1024, 768, 6.8f, true)]
    [InlineData(1280, 800, 5.5f, true)]
    [InlineData(2000, 1000, 4f, false)]   // 2:1 is none of them: all stays
    public void CameraAspectFitsTheCameraAndTheLayoutToTheScreen(int width, int height, float size, bool resized)
    {
        // The screen size is host-wide, so the finally block below restores it for the tests that
        // follow.
        Host.SetScreen(width, height);
        try
        {
            Camera camera = null;
            Resize button = null, panel = null;
            Build(() =>
            {
                camera = MainCamera();
                // Starts at 4; the aspect behaviour replaces this with 5 for 16:9, 6.8 for 4:3 and
                // 5.5 for 16:10.
                camera.orthographicSize = 4;
                button = Make("Button", null, 1, 2).AddComponent<Resize>();
                button.xOffset = 0.5f;
                button.yOffset = -1;
                button.scale = 0.8f;
                panel = Make("Panel", null, 3, 3).AddComponent<Resize>();
                panel.yOffset = 1;   // scale 0: keeps its scale
                panel.transform.localScale = new Vector3(2, 2, 1);
                Make("Aspect").AddComponent<CameraAspectBehaviour>().toResize = new[] { button, panel };
            });
            Assert.Equal(size, camera.orthographicSize);
            // When resized, the button moves by its offsets, (1 + 0.5, 2 - 1) = (1.5, 1), and
            // takes scale 0.8 on x and y with z 0; the panel moves to (3, 3 + 1).
            Near(resized ? new Vector3(1.5f, 1, 0) : new Vector3(1, 2, 0), button.transform.localPosition);
            Near(resized ? new Vector3(0.8f, 0.8f, 0) : Vector3.one, button.transform.localScale);
            Near(resized ? new Vector3(3, 4, 0) : new Vector3(3, 3, 0), panel.transform.localPosition);
            // The panel's scale is 0, so its (2, 2, 1) survives every case.
            Near(new Vector3(2, 2, 1), panel.transform.localScale);
            NoScriptErrors();
        }
        finally
        {
            Host.SetScreen(1920, 1080);
        }
    }

    [Fact]
    public void FaderFadesInAtTheStartAndOutAfterBeginFade()
    {
        Fader fader = null;
        Build(() =>
        {
            fader = Make("Fader").AddComponent<Fader>();
            // A texture is supplied so the fader has something to draw over the screen.
            fader.fadeOutTexture = new Texture2D(1, 1);
        });
        player.Wait(0.5f);
        // Alpha 0.6 at 0.5 s and 0 at 1.5 s fits a fall from 1 at 0.8 per second; after
        // BeginFade(1) it climbs at the same rate, reaching 0.4 at 0.5 s and 1 by 1.5 s.
        Assert.Equal(0.6f, GUI.color.a, 3);
        player.Wait(1);
        Assert.Equal(0, GUI.color.a);
        Assert.Equal(fader.fadeSpeed, fader.BeginFade(1));
        player.Wait(0.5f);
        Assert.Equal(0.4f, GUI.color.a, 3);
        player.Wait(1);
        Assert.Equal(1, GUI.color.a);
        NoScriptErrors();
    }

    [Fact]
    public void UIReadoutShowsAttitudeTiltAndOrientation()
    {
        Text text = null;
        Build(() =>
        {
            var readout = Make("Readout");
            text = readout.AddComponent<Text>();
            readout.AddComponent<C_UI>();
        });
        var attitude = new Quaternion(0.1f, 0.2f, 0.3f, 0.9f);
        Host.SetAttitude(attitude);
        Host.SetAcceleration(new Vector3(0.5f, 0.4567f, -0.123f));
        Host.SetDeviceOrientation(DeviceOrientation.LandscapeLeft);
        player.Wait(0.05f);
        // The readout joins the attitude's text, the y and z acceleration rounded to two places
        // (0.4567 gives 0.46, -0.123 gives -0.12) and the orientation name.
        Assert.Equal("---x/" + attitude + "---y/" + 0.46 + "---z/" + -0.12 + "LandscapeLeft", text.text);
        NoScriptErrors();
    }

    [Fact]
    public void LineControllerAddsALineWhoseEndsDrawLineSets()
    {
        LineController line = null;
        Build(() =>
        {
            line = Make("Line").AddComponent<LineController>();
            line.widthMin = 0.15f;
            line.widthMax = 0.25f;
        });
        player.Wait(0.05f);
        var renderer = line.GetComponent<LineRenderer>();
        // The colours must match c1 and c2, while the widths only need to lie between widthMin and
        // widthMax.
        Assert.Equal(line.c1, renderer.startColor);
        Assert.Equal(line.c2, renderer.endColor);
        Assert.InRange(renderer.startWidth, 0.15f, 0.25f);
        Assert.InRange(renderer.endWidth, 0.15f, 0.25f);
        // f_drav_line puts its first argument at point 0, and its second at point 1 and at the
        // last point.
        line.f_drav_line(new Vector3(-1, 2, 0), new Vector3(3, 4, 0));
        Near(new Vector3(-1, 2, 0), renderer.GetPosition(0));
        Near(new Vector3(3, 4, 0), renderer.GetPosition(1));
        Near(new Vector3(3, 4, 0), renderer.GetPosition(line.lengthOfLineRenderer - 1));   // the line ends there
        NoScriptErrors();
    }

    [Fact]
    public void UIButtonGoesToTheMainMenu()
    {
        Build(() =>
        {
            var handler = Make("UI").AddComponent<C_UI_button>();
            Make("Menu").AddComponent<Button>().onClick.AddListener(handler.f_go_menu);
        });
        // Click returns null when the click went through; otherwise it returns a message, as in
        // the other test file.
        Assert.Null(player.Click("Menu"));
        Assert.Equal("MainMenu", Scene);
        // A StartGameManager is found only once the menu scene has really loaded.
        Assert.NotNull(Find<StartGameManager>());
        NoScriptErrors();
    }

    [Fact]
    public void RotateTurnsAVectorCounterclockwiseByDegrees()
    {
        // Positive degrees turn counterclockwise, so (1, 0) by 90 gives (0, 1); a negative angle
        // turns clockwise, so (1, 1) by -90 gives (1, -1).
        Near(new Vector2(0, 1), new Vector2(1, 0).Rotate(90));
        Near(new Vector2(-2, -1), new Vector2(2, 1).Rotate(180));
        Near(new Vector2(1, -1), new Vector2(1, 1).Rotate(-90));
    }
}
