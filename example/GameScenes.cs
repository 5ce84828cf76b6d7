/*
 * Builds each scene of the game in code. Register hands the host one builder per scene name. Every
 * builder first calls Common for the tagged main camera and a Fader. It then creates objects with
 * Make, adds their components and wires the scripts, either by assigning fields directly or
 * through Set by reflection. Components always exist before their fields are filled, and several
 * objects are switched off only after their children and scripts are made. When Runtime.LoadNow
 * runs a builder, it holds Awake back until the builder returns, so scripts first see the wired
 * fields.
 */
using System;
using System.Linq;
using System.Reflection;
using FenveFen;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scenes of the game's flow, made as the missing scene files would make them: only the
/// objects, components, names, tags, child orders, serialized fields and animation-event tables
/// that the scripts look up or call.
/// </summary>
public static class GameScenes
{
    /// <summary>The candy kinds, in the order that C_torg_tut.CandyMultiplicityCheck counts them.</summary>
    public static readonly string[] Kinds = { "nosorog", "kot", "lisa", "enot", "pantera", "sobaka", "jiraf", "pig", "peppa" };

    /// <summary>
    /// Sizes the slider's arrays and sets how many machine scenes exist; zamokArray holds one entry
    /// fewer because Level1 gets no zamok.
    /// </summary>
    public const int Levels = 15;

    public static void Register()
    {
        // Passes the Scenes enum's member names, which Enum.GetNames returns sorted by value, that
        // is in declaration order unless values are given explicitly.
        Host.SetBuildOrder(Enum.GetNames(typeof(Scenes)));
        Host.RegisterScene("MainMenu", MainMenu);
        Host.RegisterScene("game_1", Intro);
        Host.RegisterScene("sliderScene", Slider);
        for (int level = 1; level <= Levels; level++)
        {
            // Copies the loop variable because a for loop has one variable for all iterations.
            // Lambdas capturing level would all see 16 once the loop ends; with n, Torg_mat_3's
            // builder calls Machine(3).
            int n = level;
            Host.RegisterScene("Torg_mat_" + n, () => Machine(n));
        }
    }

    // ---- helpers ----

    public static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        // The parent is set first so that the next line's coordinates are local to it. The parent
        // setter keeps the world position, which the next assignment then replaces; with no parent
        // the coordinates are world ones.
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>Sets a field, private [SerializeField] ones too, as the engine's serializer does.</summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// The camera needs the MainCamera tag because Camera.main only looks for an enabled Camera on
    /// an object with that tag.
    /// </summary>
    static void Common()
    {
        var cam = Make("Main Camera", z: -10);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        Make("Fader").AddComponent<Fader>().fadeOutTexture = new Texture2D(1, 1);
    }

    /// <summary>A button with an image; withFill adds child 0, the image that shows its cooldown.</summary>
    static Button MakeButton(string name, UnityAction onClick, GameObject parent = null, bool withFill = false, float x = 0, float y = 0)
    {
        var go = Make(name, parent, x, y);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        // Fill is the first child made under the button, so it is child 0; the locked tutorial
        // buttons reach it later through GetChild(0).
        if (withFill) Make("Fill", go).AddComponent<Image>().fillAmount = 0;
        // A null onClick adds no listener; hard mode's mix and help buttons get theirs after their
        // scripts are added.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static Text MakeText(string name, string text = "")
    {
        // Texts have no parent and sit at the origin; only the starting text differs, for example
        // "1" for LevelComplete.
        var t = Make(name).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Sprite MakeSprite(string name)
    {
        // Every sprite wraps its own 1 by 1 texture with the full rect, so the name is the only
        // thing that differs between sprites made here.
        var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name;
        return s;
    }

    static ParticleSystem MakeParticles(string name, GameObject parent = null, bool active = true)
    {
        // The Renderer is added before the object is switched off and before the ParticleSystem,
        // which is returned. Callers keep either the component or its gameObject; only the
        // reward's Boom starts inactive.
        var go = Make(name, parent);
        go.AddComponent<Renderer>();
        go.SetActive(active);
        return go.AddComponent<ParticleSystem>();
    }

    // ---- MainMenu ----

    static void MainMenu()
    {
        Common();
        var manager = Make("StartGameManager").AddComponent<StartGameManager>();
        MakeButton("Play", manager.LoadLvl);
        MakeButton("Peppa", manager.PeppaSound);
        var panel = Make("QuitMenu");
        var quit = panel.AddComponent<QuitMenu>();
        MakeButton("Yes", quit.Yes, panel);
        MakeButton("No", quit.No, panel);
        // Switched off only after Yes and No are made under it, so they are hidden along with the
        // panel; ExitScript reaches the panel's QuitMenu through q.
        panel.SetActive(false);
        var exit = Make("ExitScript").AddComponent<ExitScript>();
        exit.q = quit;
        MakeButton("Exit", exit.Exit);
    }

    // ---- game_1: the intro ----

    static void Intro()
    {
        Common();
        var peppa = Make("Peppa", null, -10, -2.5f);
        peppa.AddComponent<Animator>();
        var mama = Make("Mama", null, 2, -2.5f);
        mama.AddComponent<Animator>();
        var stars = MakeParticles("Stars").gameObject;
        var intro = Make("Skripts").AddComponent<C_game_1>();
        // peppa and mama are set by name through Set, which also reaches non-public fields. A name
        // the class does not declare makes GetField return null, and Set then throws.
        Set(intro, "peppa", peppa);
        Set(intro, "mama", mama);
        intro.target = Scenes.sliderScene;
        intro.partikl = stars;
        intro.skip = MakeButton("Skip", intro.loadScene);
        // The skip button starts non-interactable and drawn at half alpha, with C_game_1.loadScene
        // already attached as its listener.
        intro.skip.interactable = false;
        intro.skip.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
    }

    // ---- sliderScene: the level slider ----

    static void Slider()
    {
        Common();
        var slider = Make("Slider");
        var choose = slider.AddComponent<ChooseLocation>();
        slider.AddComponent<BoxCollider>();

        var peppa = Make("Peppa", null, -5.4f, -4.42f);
        var peppaAnimator = peppa.AddComponent<Animator>();
        // Seven children, part0 to part6, each with a SpriteRenderer, are made under Peppa before
        // PeppaSliderScript is added beside the Animator.
        for (int i = 0; i < 7; i++) Make("part" + i, peppa).AddComponent<SpriteRenderer>();
        var peppaScript = peppa.AddComponent<PeppaSliderScript>();
        peppaScript.slider = slider;
        peppaScript.candy = Make("PeppaCandy", peppa).AddComponent<SpriteRenderer>();
        // Events for the eat trigger, with times in seconds after it fires. EatSpeak and
        // MooveToNormalPos share 1 s; pending events are ordered by time with a stable sort, so
        // they run in the order listed here.
        foreach (var (method, time) in new[] { ("MooveToEatPos", 0f), ("SpriteCandyChange", 0.2f), ("EatSpeak", 1f), ("MooveToNormalPos", 1f), ("EnableCollider", 1.2f) })
            Host.AddAnimationEvent(peppaAnimator, "eat", method, time);

        choose.animator = peppaAnimator;
        choose.buyButton = MakeButton("Buy", null, x: 7, y: 4);
        choose.buyButton.gameObject.AddComponent<Animator>();
        choose.lvlCount = MakeText("LevelCount");
        choose.lvlComplete = MakeText("LevelComplete", "1");
        // There is one reward candy and one completed sprite per level, but a zamok only from
        // Level2 onward, hence Levels - 1 entries.
        choose.rewardCandyArray = new GameObject[Levels];
        choose.zamokArray = new GameObject[Levels - 1];
        choose.lvlCompleteSptires = new Sprite[Levels];
        for (int i = 0; i < Levels; i++)
        {
            // Levels sit 6 units apart along x under the slider: Level1 at 0, Level15 at 84.
            var level = Make("Level" + (i + 1), slider, 6 * i);
            var item = level.AddComponent<ChooseLocation_Item>();
            item.m_location = level.AddComponent<SpriteRenderer>();
            item.m_location.sprite = MakeSprite("level" + (i + 1));
            item.m_index = i;
            choose.lvlCompleteSptires[i] = MakeSprite("level" + (i + 1) + "Complete");
            // zamokArray[i - 1] holds Level(i + 1)'s zamok, so zamok2 is at index 0 and zamok15 at
            // index 13.
            if (i > 0)
            {
                var zamok = Make("zamok" + (i + 1), level);
                zamok.AddComponent<Animator>();
                choose.zamokArray[i - 1] = zamok;
            }
            var reward = Make("candy" + (i + 1), level);
            choose.rewardCandyArray[i] = reward;
            reward.AddComponent<SpriteRenderer>().sprite = MakeSprite("reward" + (i + 1));
            var rewardAnimator = reward.AddComponent<Animator>();
            var controller = reward.AddComponent<CandyRewardController>();
            controller.peppa = peppa;
            controller.slider = slider;
            // Events for the win trigger. The Animator queues them only while the candy is active
            // in the hierarchy, so nothing is queued while the next line keeps it switched off.
            foreach (var (method, time) in new[] { ("SpriteOrderUp", 0f), ("DisableCollider", 0.2f), ("PeppaEat", 0.5f), ("DestroyCandy", 1f) })
                Host.AddAnimationEvent(rewardAnimator, "win", method, time);
            reward.SetActive(false);
        }

        var stars = Make("PartiklBasicStars").AddComponent<PartiklBasicStars>();
        stars.obj = MakeParticles("CentreStars", stars.gameObject).gameObject;
    }

    // ---- Torg_mat_1 (the tutorial) and Torg_mat_2 to Torg_mat_15 ----

    /// <summary>Where the tube stands in when the scene starts; C_torg_tut then opens the hat at once.</summary>
    public const float TubeIn = 5.3f;

    static void Machine(int level)
    {
        Common();
        // Level 1 gets the tutorial controller C_torg_tut, and every other level gets
        // C_torg_man_1, both on Controller.
        bool tutorial = level == 1;
        var controller = Make("Controller");
        // The cast gives both branches one type so that the conditional compiles; the shared
        // fields are later filled through Set on this reference.
        MonoBehaviour script = tutorial ? controller.AddComponent<C_torg_tut>() : (MonoBehaviour)controller.AddComponent<C_torg_man_1>();
        controller.AddComponent<FPSchecker>();

        var allCandys = Make("allCandys");
        var selection = MakeParticles("SelectionParticles").gameObject;
        Host.MarkPrefab(selection);
        // Makes one template per kind in Kinds order at y 20 and x -20 - 2i, away from the glass
        // between x -5 and 5. For example, nosorog is at -20 and peppa (i = 8) at -36; all share
        // the selection particles template.
        var prefabs = Kinds.Select((kind, i) => CandyPrefab(kind, selection, -20 - 2 * i)).ToArray();

        var lines = new[] { "Line1", "Line2" }.Select(n =>
        {
            var line = Make(n).AddComponent<LineController>();
            line.widthMin = 0.15f;
            line.widthMax = 0.25f;
            return line.gameObject;
        }).ToArray();

        var reseter = Make("Reseter", null, 0, 8);
        reseter.AddComponent<CandyReseter>();
        var reseterBox = reseter.AddComponent<BoxCollider2D>();
        // A trigger 6 wide and 2 high centred at y 8, covering x -3 to 3 and y 7 to 9; it starts
        // switched off.
        reseterBox.isTrigger = true;
        reseterBox.size = new Vector2(6, 2);
        reseter.SetActive(false);

        var blocker = Make("Blocker", null, 0, 0, -1);
        blocker.AddComponent<BoxCollider2D>().size = new Vector2(20, 12);
        blocker.SetActive(false);

        var reward = Make("Reward", null, 0, 0, -2);
        reward.AddComponent<SpriteRenderer>().sprite = MakeSprite("reward" + level);
        reward.AddComponent<CircleCollider2D>().radius = 1.5f;
        var rewardAnimator = reward.AddComponent<Animator>();
        reward.AddComponent<CandyAnimController>();
        Make("Glow", reward).AddComponent<SpriteRenderer>();
        MakeParticles("Boom", reward, false);
        // BoomCandysEffect comes 0.3 s after candySelect starts and AnimEnd at 1 s. They are
        // queued only while Reward is active, and it starts switched off.
        Host.AddAnimationEvent(rewardAnimator, "candySelect", "BoomCandysEffect", 0.3f);
        Host.AddAnimationEvent(rewardAnimator, "candySelect", "AnimEnd", 1f);
        reward.SetActive(false);

        var starToProgress = Make("StarToProgress", null, 0, 30);
        MakeParticles("Trail", starToProgress);
        Host.MarkPrefab(starToProgress);
        var starEffect = Make("StarEffect");
        MakeParticles("Burst", starEffect);
        starEffect.SetActive(false);
        var starCanvas = Make("StarCanvas", null, -7, 4);
        // StarIcon and StarTarget sit at the canvas's origin, so their world position is (-7, 4)
        // and their lossy scale is 80.
        starCanvas.transform.localScale = new Vector3(80, 80, 80);
        Make("StarIcon", starCanvas);
        Make("StarTarget", starCanvas);

        var tube = Make("Tube", null, 0, TubeIn);
        // The glass: the hat is its lid and moves with it; the side walls' inner faces are at x -5 and 5.
        var hat = Make("Hat", null, 0, 6);
        // The lid spans x -5 to 5 at y 6, meeting the walls' inner faces; HatStopPoint marks the
        // same height.
        hat.AddComponent<BoxCollider2D>().size = new Vector2(10, 1);
        foreach (var side in new[] { -1, 1 })
            Make(side < 0 ? "WallLeft" : "WallRight", null, 5.5f * side, 4, 1).AddComponent<BoxCollider2D>().size = new Vector2(1, 17.8f);
        var hatStop = Make("HatStopPoint", null, 0, 6).transform;
        // The tutorial's candies drop less than 4 units to the floor, so its tilt step needs a tilt.
        var candyStop = Make("CandyStopPoint", null, 0, tutorial ? -1.5f : 3).transform;

        var particles = Make("Particles");
        particles.AddComponent<Renderer>();
        particles.AddComponent<ParticleSystem>();
        var stars = particles.AddComponent<C_Particl>();
        // C_Particl's StarPS_0 to StarPS_2 each get a child particle object of Particles, set by
        // name so the fields need not be public.
        for (int i = 0; i < 3; i++) Set(stars, "StarPS_" + i, MakeParticles("StarPS_" + i, particles).gameObject);

        // The machine's base, the glass's floor: a tap there shakes the machine.
        var machine = Make("CandyMachine", null, 0, -4.8f, 1);
        // The floor collider is 16 wide and 0.4 high around y -4.8, so it spans -5.0 to -4.6;
        // molootok shares its object.
        machine.AddComponent<BoxCollider2D>().size = new Vector2(16, 0.4f);
        var hammer = machine.AddComponent<molootok>();
        hammer.candys = allCandys;
        hammer.part1 = MakeParticles("Hammer1", machine);
        hammer.part2 = MakeParticles("Hammer2", machine);
        hammer.pqrt3 = MakeParticles("Hammer3", machine);
        // The shake button, with a cooldown fill as child 0, sits at (8, -4) and calls
        // molootok.Shaker.
        hammer.ShakeButton = MakeButton("shake", hammer.Shaker, withFill: true, x: 8, y: -4);

        var needPairs = MakeText("NeedPairs");
        var candysDel = MakeText("CandysDel");
        var timer = MakeText("Timer");
        var progress = Make("Progress").AddComponent<Image>();
        progress.fillAmount = 0;
        var bubles = MakeParticles("Bubbles");

        // The fields both controllers have, set by name as the scene file would.
        var fields = new (string, object)[]
        {
            ("tube", tube), ("hat", hat), ("line1", lines[0]), ("line2", lines[1]), ("reseter", reseter),
            ("candysSpawner1", prefabs), ("blocker", blocker), ("lvlRevard", reward), ("allCandys", allCandys),
            ("starToProgress", starToProgress), ("starToProgressEffect", starEffect), ("hatStopPoint", hatStop),
            ("candyStopPoint", candyStop), ("candySize", 1f), ("selectDistance", 3f), ("countHelps", 3),
            ("candysDel", candysDel), ("timer1", timer), ("needPairs", needPairs), ("progress", progress), ("bubles", bubles),
        };
        // Each pair goes through Set by name, so C_torg_tut and C_torg_man_1 must both declare
        // every one of these fields. A name missing on either class makes GetField return null,
        // and Set throws.
        foreach (var (field, value) in fields) Set(script, field, value);

        if (script is C_torg_tut tut)
        {
            tut.phone = Make("Phone");
            tut.phone.SetActive(false);
            tut.hand = Make("Hand");
            tut.hand.AddComponent<SpriteRenderer>();
            tut.hand.SetActive(false);
            tut.handHelper = Make("HandHelper");
            tut.star = starCanvas;
            // In the tutorial, help and mix call the controller's own methods. In hard mode,
            // separate scripts on the buttons handle the clicks instead.
            tut.help = MakeButton("help", tut.CandyConnectCheker, withFill: true, x: -8, y: -4);
            tut.mix = MakeButton("mix", tut.SortCandys, withFill: true, x: -6, y: -4);
            foreach (var locked in new[] { tut.help, tut.mix })
            {
                locked.interactable = false;
                // Child 0 is the Fill image that withFill made; both locked buttons start fully
                // filled and not interactable.
                locked.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
            }
            tut.accelerometerMaxForce = 1;
            // The tutorial needs 12 pairs to finish, and hard mode 6.
            tut.candyPairsForFinish = 12;
        }
        else
        {
            var man = (C_torg_man_1)script;
            man.starCanvas = starCanvas;
            man.mixCandys = MakeButton("mix", null, withFill: true, x: -6, y: -4);
            // The mix script goes on the button's own object, and its method is attached only
            // after it exists, because MakeButton got a null onClick.
            var mix = man.mixCandys.gameObject.AddComponent<CandyMixScript>();
            man.mixCandys.onClick.AddListener(mix.SortCandys);
            man.helpCandys = MakeButton("help", null, withFill: true, x: -8, y: -4);
            var help = man.helpCandys.gameObject.AddComponent<CandyHelperScript>();
            man.helpCandys.onClick.AddListener(help.CandyConnectCheker);
            man.reloadCandysCount = 10;
            man.startSpawnCandysCount = 10;
            // Nine kinds: 19 candies or more always hold a triple of one kind, so hard mode never stalls.
            man.minCandysCountForReload = 19;
            man.candyPairsForFinish = 6;
        }
    }

    /// <summary>The candies' linear drag: light enough that they reach the glass's floor before the
    /// hat closes; with no tilt they then come to rest.</summary>
    public const float CandyDrag = 1;

    /// <summary>A candy template: tagged with its kind, named kind0 so that clones are renamed by
    /// index, with a collider, a body and three child sprites (body, glow, selection ring).</summary>
    static GameObject CandyPrefab(string kind, GameObject selection, float x)
    {
        var candy = Make(kind + "0", null, x, 20);
        // The kind is also the tag, and Instantiate copies tags, so every clone carries its kind.
        candy.tag = kind;
        candy.AddComponent<SpriteRenderer>().sprite = MakeSprite(kind);
        candy.AddComponent<CircleCollider2D>().radius = 0.5f;
        candy.AddComponent<Rigidbody2D>().drag = CandyDrag;
        candy.AddComponent<CandyScript>().particles = selection;
        // body, glow and ring are made in this order, so they are children 0, 1 and 2; glow and
        // ring start with their renderers off.
        Make("body", candy).AddComponent<SpriteRenderer>();
        Make("glow", candy).AddComponent<SpriteRenderer>().enabled = false;
        Make("ring", candy).AddComponent<SpriteRenderer>().enabled = false;
        Host.MarkPrefab(candy);
        return candy;
    }
}
