/*
 * Builds each machine part and toy in a scene of its own and steps simulated time. It then checks
 * positions, velocities, collider states and the sound names the host records. Every test sets its
 * own preconditions, such as zero gravity, before calling Build with a setup lambda. Only after
 * that does it advance time with player.Wait, player.Tap or Host.Frame, so the components start
 * with their objects in place. The Pieces helpers give the setups shared shapes: a camera, a round
 * body of radius 0.5, a candy with three child sprites and a particle burst. Each test ends with
 * NoScriptErrors, so an exception in a component fails it even when every assertion passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameScenes;
using static Pieces;

/// <summary>The machine's parts and the toys, each built alone with the few objects it needs.</summary>
public class PartsTests : GameTest
{
    // ---- machine parts ----

    [Fact]
    public void GravityControllerPushesABodyInItsTriggerDown()
    {
        // Gravity is off, so any downward velocity seen later can only come from the controller.
        Physics2D.gravity = Vector2.zero;
        Rigidbody2D inside = null, outside = null;
        Build(() =>
        {
            var zone = Make("Gravity");
            var box = zone.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(4, 4);
            zone.AddComponent<GravityController>();
            // The body at the origin sits inside the 4 by 4 trigger. The one at x 5 covers x 4.5
            // to 5.5 and stays clear of the box, which reaches only to x 2.
            inside = Body("in", 0, 0);
            outside = Body("out", 5, 0);
        });
        player.Wait(1);
        Assert.InRange(inside.velocity.y, -0.5f, -0.45f);   // 0.5 a second from the first Stay on
        Assert.Equal(0, inside.velocity.x);
        // The outside body must stay exactly still, which shows the push reaches only bodies in
        // the trigger.
        Assert.Equal(Vector2.zero, outside.velocity);
        NoScriptErrors();
    }

    [Fact]
    public void GravityControllerNowAndThenPlaysAQuietGlassSoundWhenABodyLeaves()
    {
        Physics2D.gravity = Vector2.zero;
        Rigidbody2D body = null;
        Build(() =>
        {
            var zone = Make("Gravity");
            zone.AddComponent<BoxCollider2D>().isTrigger = true;
            zone.AddComponent<GravityController>();
            body = Body("candy", 0, 0);
        });
        for (int i = 0; i < 1000; i++)   // 500 times in and out
        {
            // Even i puts the body at x 0, inside the default 1 by 1 trigger, and odd i puts it at
            // x 5, outside it. Each pair of 0.02 s frames is therefore one entry and one exit.
            body.transform.position = new Vector3(i % 2 * 5, 0, 0);
            Host.Frame(0.02f);
        }
        // The sound must play at least once over 500 exits, yet on no more than one exit in ten.
        Assert.InRange(Host.Sounds.Count, 1, 50);
        Assert.All(Host.Sounds, s => Assert.Matches("^glass[1-5]$", s));
        // Every AudioSource present after the run must have volume 0.15.
        Assert.All(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => Assert.Equal(0.15f, s.volume));
        NoScriptErrors();
    }

    [Fact]
    public void CandyReseterSendsACandyThatTouchesItBackToTheOrigin()
    {
        Physics2D.gravity = Vector2.zero;
        GameObject candy = null, ball = null;
        Build(() =>
        {
            // The reseter at y 8 has a 6 by 2 trigger covering x -3 to 3 and y 7 to 9, so both
            // bodies start inside it.
            var reseter = Make("Reseter", null, 0, 8);
            var box = reseter.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(6, 2);
            reseter.AddComponent<CandyReseter>();
            candy = Body("kot1", -1, 8).gameObject;
            candy.tag = "kot";
            ball = Body("ball", 1, 8).gameObject;   // untagged: not a candy
        });
        player.Wait(0.1f);
        // Only the body tagged kot is moved, and it goes to the world origin; the untagged ball
        // keeps (1, 8).
        Near(Vector3.zero, candy.transform.position);
        Near(new Vector3(1, 8, 0), ball.transform.position);
        NoScriptErrors();
    }

    [Fact]
    public void CandyBlockerGrowsHoldsAndShrinksItsLineThenStartsAgain()
    {
        GameObject line = null;
        Build(() =>
        {
            line = Make("Line");
            // Width starts at 0, and the blocker changes only x, as the y check at the end
            // confirms.
            line.transform.localScale = new Vector3(0, 0.6f, 1);
            var blocker = Make("Blocker").AddComponent<CandyBlocker>();
            blocker.line = new[] { line };
            // With buildTime 1, full width should come after about 60 frames of 1/60 s.
            blocker.buildTime = 1;
        });
        var widths = new List<float>();
        // Twelve seconds at 60 frames a second. The width is recorded after each frame, so index n
        // stands for time (n + 1) / 60 s.
        for (int f = 0; f < 60 * 12; f++)
        {
            Host.Frame(1 / 60f);
            widths.Add(line.transform.localScale.x);
        }
        Assert.Equal(0.6f, line.transform.localScale.y);
        // Full width lies between 0.64 and 0.66, and no frame may go above that.
        Assert.All(widths, w => Assert.InRange(w, 0, 0.66f));
        // Indices 62 to 176 span about 1.05 s to 2.95 s.
        Assert.All(widths.Skip(62).Take(115), w => Assert.InRange(w, 0.64f, 0.66f));   // grown in 1 s, held 2 to 5 s
        // The search starts at index 180 (3 s), past the hold window, so the zero width of the
        // first frames is not found.
        int zero = widths.FindIndex(180, w => w == 0);
        // 7 * 60 + 6 = 426 allows a few frames past the 7 s mark. If no zero is found, FindIndex
        // returns -1 and this range fails.
        Assert.InRange(zero, 180, 7 * 60 + 6);   // shrunk by 7 s
        // 175 frames, just under 3 s, must be exactly 0 from the first zero on.
        Assert.All(widths.Skip(zero).Take(175), w => Assert.Equal(0, w));   // 3 s at zero
        // Some frame from 180 frames (3 s) after the first zero onward must be wider than 0.64.
        Assert.Contains(widths.Skip(zero + 180), w => w > 0.64f);   // and grown again
        NoScriptErrors();
    }

    [Fact]
    public void CandyScriptPutsACandyThatLeftTheBoxBackAtTheOrigin()
    {
        Physics2D.gravity = Vector2.zero;
        GameObject[] candies = null;
        Build(() =>
        {
            // The box is x -8..9, y -5..15.5.
            candies = new[] { Candy("kot", "right", 8.5f, 1), Candy("kot", "left", -8.5f, 1), Candy("kot", "top", 1, 15), Candy("kot", "bottom", 1, -5.5f) };
            // Kinematic, so that the two put back at the origin are not pushed apart there.
            foreach (var candy in candies) candy.GetComponent<Rigidbody2D>().isKinematic = true;
        });
        // The left candy at x -8.5 and the bottom one at y -5.5 lie past the box edges and go back
        // to the origin. The right one at 8.5 and the top one at 15 lie inside and stay put.
        player.Wait(0.05f);
        Near(new Vector3(8.5f, 1, 0), candies[0].transform.position);
        Near(Vector3.zero, candies[1].transform.position);
        Near(new Vector3(1, 15, 0), candies[2].transform.position);
        Near(Vector3.zero, candies[3].transform.position);
        NoScriptErrors();
    }

    [Theory]
    [InlineData(1f, false, true)]     // a hard hit: energy 0.5
    [InlineData(0.5f, false, false)]  // a soft one: 0.125, under 0.16
    [InlineData(1f, true, false)]     // low graphics
    public void CandyScriptPlaysAGlassSoundOnSomeHardHitsOnly(float speed, bool lowGraphics, bool sounds)
    {
        Physics2D.gravity = Vector2.zero;
        // The flag is set on the shared manager before Build. With it true, even hard hits must
        // make no sound.
        C_manager_kandi.Inst.lowGraphen = lowGraphics;
        Rigidbody2D candy = null;
        Build(() =>
        {
            Make("Wall").AddComponent<BoxCollider2D>();
            candy = Candy("kot", "kot1", -3, 0).GetComponent<Rigidbody2D>();
        });
        for (int i = 0; i < 1000; i++)   // 500 hits
        {
            // Speed is reset each frame, so every hit has the same speed. At mass 1, the energy in
            // the data comments is 0.5 times speed squared: 0.5 for speed 1, 0.125 for 0.5.
            candy.velocity = new Vector2(speed, 0);
            // Even i puts the candy at the origin inside the wall's default box, and odd i puts it
            // back at x -3. Each pair of frames is therefore a fresh contact.
            candy.transform.position = new Vector3(i % 2 * -3, 0, 0);
            Host.Frame(0.02f);
        }
        // Hard hits must sound at least once and on at most 100 of 500 hits; the other cases must
        // make no sound at all.
        Assert.InRange(Host.Sounds.Count, sounds ? 1 : 0, sounds ? 100 : 0);
        Assert.All(Host.Sounds, s => Assert.Matches("^glass[1-5]$", s));
        NoScriptErrors();
    }

    [Fact]
    public void CandyColiderCtrlEventsPlayTheGlassBreakingAndTurnTheColliderOn()
    {
        Animator animator = null;
        CircleCollider2D collider = null;
        Build(() =>
        {
            var candy = Make("candy");
            collider = candy.AddComponent<CircleCollider2D>();
            // The collider starts off so that the CandyColOn event can be seen turning it on.
            collider.enabled = false;
            animator = candy.AddComponent<Animator>();
            candy.AddComponent<CandyColiderCtrl>().candyCol = collider;
            // Events on the clip drop at 0.2, 0.4 and 0.6 s call the component's methods by name.
            Host.AddAnimationEvent(animator, "drop", "PlaySoundCrack", 0.2f);
            Host.AddAnimationEvent(animator, "drop", "PlaySoundShatter", 0.4f);
            Host.AddAnimationEvent(animator, "drop", "CandyColOn", 0.6f);
        });
        player.Wait(0.1f);
        animator.SetTrigger("drop");
        // At 0.3 s after the trigger, only the crack event at 0.2 s has fired.
        player.Wait(0.3f);
        Assert.Equal(new[] { "GLASS_Fragment_05" }, SoundsFrom(0));
        Assert.False(collider.enabled);
        // By 0.7 s, the events at 0.4 and 0.6 s have fired as well.
        player.Wait(0.4f);
        Assert.Equal(new[] { "GLASS_Fragment_05", "SHATTER_Glass" }, SoundsFrom(0));
        Assert.True(collider.enabled);
        NoScriptErrors();
    }

    // ---- toys ----

    Collider2D Ldina()
    {
        // The holder is the ldina's default circle collider of radius 0.5 at (2, 1). Returning it
        // lets the tests watch it turn off and on.
        Collider2D holder = null;
        Build(() =>
        {
            MainCamera();
            var ldina = Make("ldina", null, 2, 1);
            holder = ldina.AddComponent<CircleCollider2D>();
            ldina.AddComponent<C_ldina>();
        });
        return holder;
    }

    [Fact]
    public void LdinaCatchesATouchingBody_HoldsItAgainstItself_ThrowsItOutAtFiveSeconds()
    {
        Physics2D.gravity = Vector2.zero;
        var holder = Ldina();
        // The ball at x 2.8 with radius 0.5 overlaps the holder, which reaches from x 1.5 to 2.5.
        var ball = Body("ball", 2.8f, 1);
        player.Wait(1);
        // x 3 is the holder's centre 2 plus both radii of 0.5, so the ball rests just touching the
        // holder.
        Near(new Vector3(3, 1, 0), ball.transform.position);   // pulled in, and held at the holder's edge
        Assert.Equal(Vector2.zero, ball.velocity);
        // This makes 5.2 s in all, just past the five seconds.
        player.Wait(4.2f);
        Assert.False(holder.enabled);
        Assert.NotEqual(Vector2.zero, ball.velocity);
        var thrown = ball.transform.position;
        player.Wait(0.5f);
        Assert.NotEqual(thrown, ball.transform.position);   // no longer held
        // At 7.3 s in all, the holder must be on again.
        player.Wait(1.6f);
        Assert.True(holder.enabled);
        NoScriptErrors();
    }

    [Fact]
    public void LdinaOpensForTwoSecondsWhenClickedEmpty()
    {
        var holder = Ldina();
        // A tap at the holder's own centre, with nothing caught.
        player.Tap(2, 1);
        Assert.False(holder.enabled);
        player.Wait(2);
        Assert.True(holder.enabled);
        NoScriptErrors();
    }

    [Fact]
    public void PruginaSnapsACaughtBodyIntoPlace_AClickLaunchesItUp()
    {
        Physics2D.gravity = Vector2.zero;
        Rigidbody2D ball = null;
        GameObject spring = null, handleUp = null, handleDown = null;
        Build(() =>
        {
            MainCamera();
            handleUp = Make("ruchka_active");
            handleDown = Make("ruchka_negative");
            spring = Make("prugina", null, -2, -3);
            spring.AddComponent<BoxCollider2D>();
            var launcher = spring.AddComponent<C_prugina>();
            Set(launcher, "ruchka_active", handleUp);
            Set(launcher, "ruchka_negative", handleDown);
            // The ball at y -2.3 reaches down to -2.8, inside the spring's default box from y -3.5
            // to -2.5, so it is caught at once.
            ball = Body("ball", -2, -2.3f);
        });
        player.Wait(0.1f);
        // Within 0.1 s, the caught ball sits at (3.13, -3.48), the spring has dropped to y -3.8,
        // and the active handle shows.
        Near(new Vector3(3.13f, -3.48f, 0), ball.transform.position);
        Near(new Vector3(-2, -3.8f, 0), spring.transform.position);
        Assert.True(handleUp.activeSelf && !handleDown.activeSelf);

        // The tap lands on the spring's lowered position.
        player.Tap(-2, -3.8f);
        Assert.Equal(2, ball.velocity.y, 3);
        // After the tap, the ball has already risen more than 1.2 above its held height.
        Assert.True(ball.transform.position.y > -3.48f + 1.2f);
        Near(new Vector3(-2, -3, 0), spring.transform.position);
        Assert.True(!handleUp.activeSelf && handleDown.activeSelf);
        NoScriptErrors();
    }

    [Fact]
    public void RotateFieldTurnsTheFieldTo180AndBack_ButtonsRaisedAndToolsOffMeanwhile()
    {
        GameObject field = null, button1 = null, button2 = null;
        BoxCollider2D molot = null, pistol = null;
        rotateField rotator = null;
        Build(() =>
        {
            MainCamera();
            field = Make("field");
            molot = Make("molot", field, -3, 0).AddComponent<BoxCollider2D>();
            pistol = Make("pistol", field, 3, 0).AddComponent<BoxCollider2D>();
            button1 = Make("btnRotate1", null, -6, -4);
            button2 = Make("btnRotate2", null, 6, -4);
            var knob = Make("rotate", null, 0, 4);
            knob.AddComponent<BoxCollider2D>();
            rotator = knob.AddComponent<rotateField>();
            rotator.field = field;
            rotator.molot = molot.gameObject;
            rotator.pistol = pistol.gameObject;
            rotator.Angle = 180;
            rotator.Speed = 5;
        });
        // The first tap on the knob raises both buttons from y -4 to 1.
        player.Tap(0, 4);
        Assert.Equal(new[] { 1f, 1f }, new[] { button1.transform.position.y, button2.transform.position.y });
        player.Tap(0, 4);   // again during the turn
        Assert.Equal(new[] { 1f, 1f }, new[] { button1.transform.position.y, button2.transform.position.y });
        float most = 0;
        // Four seconds of frames. Before each frame of the first second, both tools must be off.
        for (int f = 0; f < 60 * 4; f++)
        {
            if (f < 60) Assert.False(molot.enabled || pistol.enabled);
            Host.Frame(1 / 60f);
            // eulerAngles.z reads from 0 to 360. Keeping the maximum shows the turn reached 180
            // even though it ends at 0.
            most = Math.Max(most, field.transform.eulerAngles.z);
        }
        Assert.InRange(most, 179.9f, 180);
        Near(Vector3.zero, field.transform.eulerAngles);
        Assert.True(molot.enabled && pistol.enabled);
        // Once the turn is done, both buttons are back at y -4.
        Assert.Equal(new[] { -4f, -4f }, new[] { button1.transform.position.y, button2.transform.position.y });
        Assert.Equal(180, rotator.Angle);   // ready for the next turn
        NoScriptErrors();
    }

    [Fact]
    public void FishkaMuvPushesItsBodyBy1And1EachStep_EscapeQuits()
    {
        Physics2D.gravity = Vector2.zero;
        Rigidbody2D chip = null;
        Build(() =>
        {
            chip = Body("fishka", 0, 0);
            chip.gameObject.AddComponent<C_fishka_muv>();
        });
        player.Wait(1);
        Assert.Equal(1, chip.velocity.x, 3);   // 50 steps of 0.02 s
        Assert.Equal(1, chip.velocity.y, 3);
        Assert.False(Host.QuitRequested);
        // Escape is held only from here on, so no quit could have been asked for before.
        Host.SetKey(KeyCode.Escape, true);
        Host.Frame(0.02f);   // a frame with a fixed step, where the key is read
        Assert.True(Host.QuitRequested);
        NoScriptErrors();
    }
}

/// <summary>Pieces of the scenes that the component tests build, as a scene file would hold them.</summary>
static class Pieces
{
    public static Camera MainCamera()
    {
        // At z -10 the camera sits in front of the sprites at z 0.
        var go = Make("Main Camera", z: -10);
        // The MainCamera tag is what Camera.main looks up.
        go.tag = "MainCamera";
        return go.AddComponent<Camera>();
    }

    /// <summary>A round body with a collider of radius 0.5.</summary>
    public static Rigidbody2D Body(string name, float x, float y, GameObject parent = null)
    {
        var go = Make(name, parent, x, y);
        // A default CircleCollider2D gives the radius 0.5 that the position checks above rely on.
        go.AddComponent<CircleCollider2D>();
        return go.AddComponent<Rigidbody2D>();
    }

    /// <summary>A machine candy as the game's scenes make it: tagged with its kind, a body, a
    /// sprite, CandyScript and three child sprites (body, glow, selection ring).</summary>
    public static GameObject Candy(string kind, string name, float x, float y, GameObject parent = null, GameObject selection = null)
    {
        var candy = Body(name, x, y, parent).gameObject;
        // The tag carries the kind, and the tests use kot for the candies that the parts act on.
        candy.tag = kind;
        candy.AddComponent<SpriteRenderer>();
        // The particles field gets the selection object, which is null unless one is passed.
        candy.AddComponent<CandyScript>().particles = selection;
        // The three children, named body, glow and ring, each get a SpriteRenderer.
        foreach (var part in new[] { "body", "glow", "ring" }) Make(part, candy).AddComponent<SpriteRenderer>();
        return candy;
    }

    /// <summary>A particle effect with its renderer.</summary>
    public static GameObject Burst(string name, GameObject parent = null)
    {
        var go = Make(name, parent);
        go.AddComponent<Renderer>();
        go.AddComponent<ParticleSystem>();
        return go;
    }

    /// <summary>
    /// A distance under 0.001 counts as equal, and the failure message shows both vectors.
    /// </summary>
    public static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", was " + actual);
}
