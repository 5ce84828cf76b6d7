/*
 * Plays the real machine scenes (the tutorial Torg_mat_1 and the candy machines from Torg_mat_2
 * on) through the scripted player. It checks clears, hints, shuffles, reloads, shakes, saves and
 * navigation. Helpers read the candies as the children of allCandys, place them directly with
 * their velocity zeroed, and group them into same-tag rows that one drag from first to last links.
 * OpenMachine loads a scene and may override the pairs needed to finish before the first frame. It
 * then waits until candies exist and accelerometer gravity is on, so each test starts from a
 * settled heap.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The tutorial machine and the candy machines, through the example's scenes.</summary>
public class MachineTests : GameTest
{
    /// <summary>
    /// Rebuilt on every access, so it reflects destroyed and added candies. It is empty when
    /// allCandys is absent or inactive, since GameObject.Find skips inactive objects.
    /// </summary>
    static GameObject[] Candies
    {
        get
        {
            var all = GameObject.Find("allCandys");
            return all == null ? new GameObject[0] : Enumerable.Range(0, all.transform.childCount).Select(i => all.transform.GetChild(i).gameObject).ToArray();
        }
    }

    static Button Button(string name) => GameObject.Find(name).GetComponent<Button>();
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    static void Place(GameObject candy, float x, float y)
    {
        // Velocity is cleared so a placed candy does not carry on moving from where it was.
        candy.transform.position = new Vector3(x, y, 0);
        candy.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    /// <summary>Lays the candies side by side on the glass's floor, in as many layers as they need.</summary>
    static void Park(GameObject[] candies)
    {
        // Nine to a layer, 1.1 apart from x = -4.4, with layers 1.1 up from y = -4.1, so candy 9
        // starts the second layer at (-4.4, -3.0).
        for (int i = 0; i < candies.Length; i++) Place(candies[i], -4.4f + 1.1f * (i % 9), -4.1f + 1.1f * (i / 9));
    }

    /// <summary>Puts the candies in rows, a kind a row, three rows side by side in the glass from
    /// the top, and parks the ones left over on the floor.</summary>
    static GameObject[][] Rows(int size)
    {
        // Candies are grouped by tag, then each tag's candies are chunked by index div size. Six
        // kot with size 2 give three rows; an odd count leaves a short last chunk.
        var rows = Candies.GroupBy(c => c.tag).SelectMany(g => g.Select((c, i) => (c, i / size)).GroupBy(p => (g.Key, p.Item2)))
            .Select(r => r.Select(p => p.c).ToArray()).ToArray();
        // Only full rows go to the upper glass, three across: row r, candy i lands at x = -4.5 +
        // 3.3·(r mod 3) + 1.1·i, y = 4.5 - 1.3·(r div 3), so row 3 starts at (-4.5, 3.2).
        var full = rows.Where(r => r.Length == size).ToArray();
        for (int row = 0; row < full.Length; row++)
            for (int i = 0; i < size; i++) Place(full[row][i], -4.5f + 3.3f * (row % 3) + 1.1f * i, 4.5f - 1.3f * (row / 3));
        // Short rows are parked on the floor, and one frame runs so the new places take effect
        // before any drag.
        Park(rows.Where(r => r.Length < size).SelectMany(r => r).ToArray());
        Host.Frame(1 / 60f);
        return full;
    }

    /// <summary>Lines the candies up at the bottom, then adds a crowd of the given kind in rows of
    /// the given length, half a unit apart, so every two of them can link.</summary>
    static void Crowd(GameObject kind, int count, int columns)
    {
        // Existing candies are lined up 0.6 apart from x = -7 along y = -4, out of the crowd's
        // way. IndexOf reads a fresh array each time and relies on the child order staying the
        // same.
        foreach (var c in Candies) Place(c, -7 + 0.6f * System.Array.IndexOf(Candies, c), -4);
        for (int i = 0; i < count; i++)
        {
            var candy = Object.Instantiate(kind);
            candy.transform.parent = GameObject.Find("allCandys").transform;
            // Clones sit 0.5 apart from (-1, 1): with 3 columns, six clones cover x -1 to 0 and y
            // 1 to 1.5.
            Place(candy, -1 + 0.5f * (i % columns), 1 + 0.5f * (i / columns));
        }
    }

    /// <summary>Drags from the first candy of a row over the others to the last.</summary>
    void Link(GameObject[] row)
    {
        // Rows lie on one horizontal line, so a straight drag from first to last passes over the
        // middle candies.
        Vector3 a = row[0].transform.position, b = row[row.Length - 1].transform.position;
        player.Drag(a.x, a.y, b.x, b.y);
        // 0.6 s lets the clear finish before the next step.
        player.Wait(0.6f);
    }

    void OpenMachine(string scene, int pairs = 0)
    {
        Host.LoadScene(scene);
        // The pair target is changed before the first frame runs.
        if (pairs > 0) C_torg_man_1.Instance.candyPairsForFinish = pairs;
        Host.Frame(player.FrameTime);
        // Up to ten seconds for candies to arrive and accelerometer gravity to turn on, then half
        // a second to settle.
        Assert.True(WaitFor(() => Candies.Length > 0 && C_torg_man_1.Instance.gravityForAccelerometer, 10));
        player.Wait(0.5f);
    }

    [Fact]
    public void TutorialWalksThroughItsWavesAndStepsToTheWin()
    {
        Open("Torg_mat_1");
        var tut = C_torg_tut.Instance;
        int waves = 0;
        // One pass per wave: wait for either the reward or a settled wave, answer whichever prompt
        // is up, then link every full pair. The phone prompt is answered by tilting, the mix and
        // help hands by clicking. The 200 s limit and the WaitFor break end the loop if the
        // tutorial stalls.
        while (!tut.lvlRevard.activeSelf && Time.time < 200)
        {
            if (!WaitFor(() => tut.lvlRevard.activeSelf || Candies.Length > 0 && tut.gravityForAccelerometer, 20)) break;
            if (tut.lvlRevard.activeSelf) break;
            waves++;
            player.Wait(0.5f);
            if (tut.phone.activeSelf)
            {
                player.Tilt(-1, 0);
                Assert.True(WaitFor(() => !tut.phone.activeSelf, 3));
                player.Tilt(0, 0);
            }
            if (tut.hand.activeSelf && tut.mix.interactable)
            {
                player.Click("mix");
                player.Wait(3.5f);
            }
            if (tut.hand.activeSelf && tut.help.interactable)
            {
                player.Click("help");
                player.Wait(6);
            }
            foreach (var row in Rows(2)) Link(row);
        }

        // Six waves, and the step sounds played in exactly this order among all sounds heard.
        Assert.Equal(6, waves);
        string[] steps = { "hp-5", "hp-17", "hp-6", "hp-22", "hp-29" };
        Assert.Equal(steps, Host.Sounds.Where(steps.Contains));
        // Easy-mode win keys are saved for both the scene and candy1, the plain key stays 0, and
        // the counter shows 12.
        Assert.Equal(1, PlayerPrefs.GetInt("Torg_mat_1Easy"));
        Assert.Equal(1, PlayerPrefs.GetInt("candy1Easy"));
        Assert.Equal(0, PlayerPrefs.GetInt("Torg_mat_1"));
        Assert.Equal(1, C_manager_kandi.Inst.lastOpenedCandymat);
        Assert.True(C_manager_kandi.Inst.winLevel);
        Assert.Equal("Уничтожено: 12", Text("CandysDel"));
        player.Wait(1.1f);
        // 1.1 s after the win the last two sounds are these, and a tap on the reward leads to
        // sliderScene.
        Assert.Equal(new[] { "konfeta_pobeditelya", "f-2" }, Host.Sounds.TakeLast(2));

        player.Tap(0, 0);
        Assert.True(WaitFor(() => Scene == "sliderScene", 3));
    }

    [Fact]
    public void TutorialTopsEachKindUpToWholePairsBeforeAClear()
    {
        Open("Torg_mat_1");
        var tut = C_torg_tut.Instance;
        Assert.True(WaitFor(() => Candies.Length > 0 && tut.gravityForAccelerometer, 10));
        player.Tilt(-1, 0);
        Assert.True(WaitFor(() => tut.hand.activeSelf, 5));
        player.Tilt(0, 0);
        // An extra kot from the spawner's second template makes the kot count odd, so Rows(2)
        // leaves one kot short.
        var kot = Object.Instantiate(tut.candysSpawner1[1]);
        kot.transform.parent = tut.allCandys.transform;
        player.Wait(0.5f);
        // Links the one full row of another kind; afterwards exactly two kot are expected on the
        // board.
        var pair = Rows(2).Single(r => r[0].tag != "kot");
        Link(pair);
        Assert.Equal(2, Candies.Count(c => c.tag == "kot"));
    }

    [Fact]
    public void MachineClearsLinkedPairsWithStarsAndProgress_SavesTheWin_RewardLeadsToTheSlider()
    {
        OpenMachine("Torg_mat_2", pairs: 3);
        var machine = C_torg_man_1.Instance;
        // The label reflects the overridden target of three pairs.
        Assert.Equal("Нужно 3 пар", Text("NeedPairs"));
        var rows = Rows(2);
        Link(rows[0]);
        Assert.All(rows[0], c => Assert.True(c == null));
        // The clear plays StarPS_1, sets the counter to 1, and plays shariki_vmeste before hp-8.
        Assert.True(GameObject.Find("StarPS_1").GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal("Уничтожено: 1", Text("CandysDel"));
        Assert.Equal(new[] { "shariki_vmeste", "hp-8" }, Host.Sounds.Where(s => s == "shariki_vmeste" || s == "hp-8").Take(2));
        player.Wait(0.6f);
        // One pair of three gives a fill amount of 1/3 to three decimals.
        Assert.Equal(1f / 3, machine.progress.fillAmount, 3);

        Link(rows[1]);
        Link(rows[2]);
        player.Wait(0.2f);
        // After the third pair the Easy keys are saved, lastOpenedCandymat is 2, the reward shows
        // and the board is hidden.
        Assert.Equal(1, PlayerPrefs.GetInt("Torg_mat_2Easy"));
        Assert.Equal(1, PlayerPrefs.GetInt("candy2Easy"));
        Assert.Equal(2, C_manager_kandi.Inst.lastOpenedCandymat);
        Assert.True(machine.lvlRevard.activeSelf);
        Assert.False(machine.allCandys.activeSelf);
        Assert.Contains("konfeta_pobeditelya", Host.Sounds);

        player.Tap(0, 0);
        Assert.True(WaitFor(() => Scene == "sliderScene", 3));
        NoScriptErrors();
    }

    [Fact]
    public void HardModeClearsTriples_KeepsAnEatenReward_AndSavesUnderTheHardKey()
    {
        C_manager_kandi.Inst.hardMode = true;
        // candy3 is preset to 2 and must still be 2 after the win, while the scene's plain key
        // becomes 1.
        PlayerPrefs.SetInt("candy3", 2);
        OpenMachine("Torg_mat_3", pairs: 1);
        var row = Rows(3)[0];
        player.Drag(row[0].transform.position.x, row[0].transform.position.y, row[1].transform.position.x, row[1].transform.position.y);
        player.Wait(2.6f);   // the third comes just before the selection's 3 s timeout
        // Two linked candies of a triple are not cleared on their own.
        Assert.All(row, c => Assert.True(c != null));
        player.Tap(row[2].transform.position.x, row[2].transform.position.y);
        player.Wait(0.6f);
        Assert.All(row, c => Assert.True(c == null));
        player.Wait(0.2f);
        Assert.Equal(1, PlayerPrefs.GetInt("Torg_mat_3"));
        Assert.Equal(2, PlayerPrefs.GetInt("candy3"));
        Assert.Equal(0, PlayerPrefs.GetInt("Torg_mat_3Easy"));
    }

    /// <summary>Two candies of one kind and one of another; all are parked on the floor first.</summary>
    static (GameObject, GameObject, GameObject) TwoOfAKindAndAnother()
    {
        // Tags are ordered by count, so kinds[0] has the most candies and yields two of a kind
        // whenever any tag has two; kinds[1] needs a second tag on the board.
        var kinds = Candies.GroupBy(c => c.tag).OrderByDescending(g => g.Count()).ToArray();
        Park(Candies);
        return (kinds[0].ElementAt(0), kinds[0].ElementAt(1), kinds[1].First());
    }

    [Fact]
    public void LineHitNeedsTheSameKind_NothingOfAnotherKindBetween_AndCloseEnough()
    {
        OpenMachine("Torg_mat_2");
        var machine = C_torg_man_1.Instance;
        var (a, b, other) = TwoOfAKindAndAnother();
        // a at -1 and b at 1 with other at 0 between them: no hit. With other raised to y 2 the
        // pair hits, while a with other differs in tag. b at 2.5 is 3.5 from a and too far; a's
        // collider stays enabled afterwards.
        Place(a, -1, 0);
        Place(b, 1, 0);
        Place(other, 0, 0);
        Assert.False(machine.LineHit(a, b));
        Place(other, 0, 2);
        Assert.True(machine.LineHit(a, b));
        Assert.False(machine.LineHit(a, other));
        Place(b, 2.5f, 0);
        Assert.False(machine.LineHit(a, b));
        Assert.True(a.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void EveryFifthWrongKindOrTooFarLinkSaysWhy()
    {
        OpenMachine("Torg_mat_2");
        var (a, b, other) = TwoOfAKindAndAnother();
        // a at -3, b at 2 (5 apart) and other at (0, 2).
        Place(a, -3, 0);
        Place(other, 0, 2);
        Place(b, 2, 0);
        int heard = Host.Sounds.Count;
        // After tapping a, four taps alternate other and a without hp-17; the fifth wrong-kind tap
        // plays it.
        player.Tap(-3, 0);
        for (int i = 0; i < 4; i++) player.Tap(i % 2 == 0 ? 0 : -3, i % 2 == 0 ? 2 : 0);
        Assert.DoesNotContain("hp-17", SoundsFrom(heard));
        player.Tap(0, 2);
        Assert.Contains("hp-17", SoundsFrom(heard));

        // After 3.5 s the same pattern runs for distance: alternating b and a, the fifth tap plays
        // hp-19 alone, and neither candy is cleared.
        player.Wait(3.5f);
        heard = Host.Sounds.Count;
        player.Tap(-3, 0);
        for (int i = 0; i < 4; i++) player.Tap(i % 2 == 0 ? 2 : -3, 0);
        Assert.DoesNotContain("hp-19", SoundsFrom(heard));
        player.Tap(2, 0);
        Assert.Equal(new[] { "hp-19" }, SoundsFrom(heard));
        Assert.True(a != null && b != null);
    }

    [Fact]
    public void ReloadRefillsOnlyBelowTheThresholdAndNotDuringAHint()
    {
        OpenMachine("Torg_mat_2");
        var machine = C_torg_man_1.Instance;
        // Exactly min candies are kept; at 10.5 s the count is still min, so no refill happens at
        // the threshold itself.
        int min = machine.minCandysCountForReload;
        foreach (var c in Candies.Skip(min)) Object.Destroy(c);
        Assert.True(WaitFor(() => Time.time > 10.5f));
        Assert.Equal(min, Candies.Length);

        // Reload looks every 8 s from 10 s: at 18 s the hint still runs, at 26 s it is over. New
        // candies drop in 5 s after a reload starts, once the tube is in and the hat open.
        Object.Destroy(Candies[0]);
        Assert.True(WaitFor(() => Time.time > 17));
        player.Click("help");
        Assert.True(WaitFor(() => Time.time > 25.5f));
        // At 25.5 s the count is still min - 1, because the refill did not come during the hint.
        Assert.Equal(min - 1, Candies.Length);
        // The refill arrives within seven seconds and adds exactly reloadCandysCount.
        Assert.True(WaitFor(() => Candies.Length > min, 7));
        Assert.Equal(min - 1 + machine.reloadCandysCount, Candies.Length);
    }

    [Fact]
    public void ShuffleSwapsCandyPlacesAndLocksItsButtonForTwoSeconds()
    {
        OpenMachine("Torg_mat_2");
        var before = Candies.ToDictionary(c => c, c => c.transform.position);
        Button("mix").onClick.Invoke();   // no frame yet, so the heap has not moved on
        var after = Candies.ToDictionary(c => c, c => c.transform.position);
        // The set of positions stays the same, sorted by x then y, while at least one candy has
        // moved, so candies have swapped places.
        Assert.Equal(before.Values.OrderBy(p => p.x).ThenBy(p => p.y), after.Values.OrderBy(p => p.x).ThenBy(p => p.y));
        Assert.Contains(before.Keys, c => before[c] != after[c]);
        Assert.False(Button("mix").interactable);
        player.Wait(1.9f);
        // The button is still off at 1.9 s and back on by 2.3 s.
        Assert.False(Button("mix").interactable);
        player.Wait(0.4f);
        Assert.True(Button("mix").interactable);
    }

    [Fact]
    public void HintHoldsTheCandiesAndFlashesALinkablePair()
    {
        OpenMachine("Torg_mat_2");
        var machine = C_torg_man_1.Instance;
        var pair = Rows(2)[0];
        // Every candy but the pair is squeezed 0.3 apart along y = -4, and the pair goes 2 apart
        // at y 1.
        foreach (var c in Candies.Except(pair)) Place(c, -7 + 0.3f * System.Array.IndexOf(Candies, c), -4);
        Place(pair[0], -1, 1);
        Place(pair[1], 1, 1);
        player.Click("help");
        // During the hint every body is kinematic and both mix and taps are off.
        Assert.All(Candies, c => Assert.True(c.GetComponent<Rigidbody2D>().isKinematic));
        Assert.False(Button("mix").interactable);
        Assert.False(machine.allowanceForTap);
        Assert.True(WaitFor(() => machine.obj[0] != null, 3));
        // Within 3 s obj holds two candies of one tag, and the first has its third child's sprite
        // shown.
        Assert.Equal(machine.obj[0].tag, machine.obj[1].tag);
        Assert.True(machine.obj[0].transform.GetChild(2).GetComponent<SpriteRenderer>().enabled);
        Assert.True(WaitFor(() => machine.allowanceForTap, 6));
        // Once taps return, the bodies are dynamic again; help stays off about two more seconds.
        Assert.All(Candies, c => Assert.False(c.GetComponent<Rigidbody2D>().isKinematic));
        Assert.False(Button("help").interactable);
        player.Wait(2.2f);
        Assert.True(Button("help").interactable);
        Assert.True(Button("mix").interactable);
    }

    [Fact]
    public void HardModeHintFindsATripleInACrowdOfOneKind()
    {
        C_manager_kandi.Inst.hardMode = true;
        OpenMachine("Torg_mat_2");
        var machine = C_torg_man_1.Instance;
        // Six extra kot from the spawner's second template, three to a row and 0.5 apart.
        Crowd(machine.candysSpawner1[1], 6, 3);
        player.Click("help");
        Assert.True(WaitFor(() => machine.obj[2] != null, 3));
        // In hard mode all three obj slots are filled, each with a kot.
        Assert.Equal(new[] { "kot", "kot", "kot" }, machine.obj.Select(o => o.tag));
        Assert.True(WaitFor(() => machine.allowanceForTap, 6));
        NoScriptErrors();
    }

    [Theory]
    [InlineData("Torg_mat_2", false, 15)]   // 105 pairs
    [InlineData("Torg_mat_2", true, 22)]    // 1540 triples, each found in several orders
    [InlineData("Torg_mat_1", true, 22)]
    public void HintCopesWithMoreLinkableSetsThanItKeeps(string scene, bool hard, int crowd)
    {
        // The test only needs one kot highlighted within 3 s and every body dynamic again 6 s
        // later, in both modes.
        C_manager_kandi.Inst.hardMode = hard;
        Open(scene);
        // The tutorial scene runs C_torg_tut, so there the readiness check and the spawner come
        // from it.
        bool tutorial = scene == "Torg_mat_1";
        Assert.True(WaitFor(() => Candies.Length > 0 && (tutorial ? C_torg_tut.Instance.gravityForAccelerometer : C_torg_man_1.Instance.gravityForAccelerometer), 10));
        var spawner = tutorial ? C_torg_tut.Instance.candysSpawner1 : C_torg_man_1.Instance.candysSpawner1;
        Crowd(spawner[1], crowd, 5);
        Button("help").onClick.Invoke();
        Assert.True(WaitFor(() => Candies.Any(c => c.tag == "kot" && c.transform.GetChild(2).GetComponent<SpriteRenderer>().enabled), 3));
        player.Wait(6);
        Assert.All(Candies, c => Assert.False(c.GetComponent<Rigidbody2D>().isKinematic));
        NoScriptErrors();
    }

    [Fact]
    public void ShakeLoosensTheCandiesForAFifthOfASecond()
    {
        OpenMachine("Torg_mat_2");
        player.Click("shake");
        var body = Candies[0].GetComponent<Rigidbody2D>();
        // Right after the click, rotation is still frozen, collision is discrete and the button is
        // off.
        Assert.True(body.freezeRotation);
        Assert.Equal(CollisionDetectionMode2D.Discrete, body.collisionDetectionMode);
        Assert.False(Button("shake").interactable);
        player.Wait(0.25f);
        // By 0.25 s rotation is free and collision is continuous.
        Assert.False(body.freezeRotation);
        Assert.Equal(CollisionDetectionMode2D.Continuous, body.collisionDetectionMode);

        player.Wait(2);
        player.Tap(0, -4.8f);
        // Two seconds on and after a tap near the floor, rotation is frozen again and the button
        // is back.
        Assert.True(body.freezeRotation);
        Assert.True(Button("shake").interactable);
    }

    [Fact]
    public void UnderSeventeenFramesASecondParticlesGoOff()
    {
        // At 12 frames a second, eleven seconds in, low graphics is on and the bubbles are off;
        // Escape clears the flag and leaves for the slider. At 60 frames the flag stays off.
        player.FrameTime = 1f / 12;
        OpenMachine("Torg_mat_2");
        player.Wait(11);
        Assert.True(C_manager_kandi.Inst.lowGraphen);
        Assert.False(C_torg_man_1.Instance.bubles.gameObject.activeSelf);
        player.Key(KeyCode.Escape);
        Assert.False(C_manager_kandi.Inst.lowGraphen);
        Assert.True(WaitFor(() => Scene == "sliderScene", 2));

        player.FrameTime = 1f / 60;
        OpenMachine("Torg_mat_2");
        player.Wait(11);
        Assert.False(C_manager_kandi.Inst.lowGraphen);
    }

    [Fact]
    public void BackLeavesAMachineForTheSlider()
    {
        OpenMachine("Torg_mat_4");
        C_manager_kandi.Inst.lastOpenedCandymat = 3;
        player.Key(KeyCode.Escape);
        // Escape resets lastOpenedCandymat from 3 to 0 and saves no win for the scene.
        Assert.True(WaitFor(() => Scene == "sliderScene", 2));
        Assert.Equal(0, C_manager_kandi.Inst.lastOpenedCandymat);
        Assert.Equal(0, PlayerPrefs.GetInt("Torg_mat_4Easy"));
    }
}
