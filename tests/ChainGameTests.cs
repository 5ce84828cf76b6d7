/*
 * Drives the chain games and the tutorial controller through a scripted player, then asserts on
 * what the scene shows afterwards: candy alpha, line endpoints, star bursts, the progress bar,
 * sounds, saved prefs and scene changes. Each test first builds a scene through ChainGame or
 * Tutorial, which wire templates, lines and bursts into the game component by field name. It then
 * arranges candies with Row or by name and acts with drags, taps, waits or direct Link calls. The
 * lines and stars fields are filled by those builders and read by the assertions, so a builder
 * must run before Line(i) or stars is used.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameScenes;
using static Pieces;

/// <summary>
/// The chain games (C_torg_mat_2, chains of four; C_torg_mat_5, chains of five)
/// played through mouse drags over candies placed in a row, and the older tutorial controller
/// C_torg_tutorial with its waves and its win.
/// </summary>
public class ChainGameTests : GameTest
{
    /// <summary>
    /// The six tags every chain game receives, used both as template tags and as name prefixes
    /// (kind + "0"). The six-rows test iterates this array too, so its length is how many cleared
    /// rows empty the progress bar.
    /// </summary>
    static readonly string[] ChainKinds = { "peppa", "enot", "jiraf", "kot", "sobaka", "pig" };

    /// <summary>
    /// Set by the builders and read by the tests: lines holds one LineController object per link
    /// and stars one burst per chain position.
    /// </summary>
    GameObject progress;
    GameObject[] lines, stars;

    /// <summary>A chain game: the six kind templates in the scene, the lines, the progress bar and
    /// the star bursts; then the frames in which the game spreads the clones.</summary>
    void ChainGame<TGame, TCandy, TBurst>(int chain) where TGame : MonoBehaviour where TCandy : MonoBehaviour where TBurst : MonoBehaviour
    {
        // The whole setup is handed to Build as a delegate; every object the game component
        // references is created and assigned inside it.
        Build(() =>
        {
            MainCamera();
            var game = Make("Game").AddComponent<TGame>();
            foreach (var kind in ChainKinds)
            {
                // Row later finds candies by kind plus index, so the template itself is index 0
                // and the clones the game spreads are expected to continue from 1.
                var candy = Body(kind + "0", 0, 0).gameObject;
                candy.tag = kind;
                candy.AddComponent<SpriteRenderer>();
                candy.AddComponent<TCandy>();
                // References are bound by field-name strings (kind_kanfeta, line_N, progress,
                // StarPS_N), so a renamed field in the game class breaks the test at setup.
                Set(game, kind + "_kanfeta", candy);
            }
            // A chain of n candies has n - 1 links, so chain 4 gets line_1 to line_3 and chain 5
            // gets line_1 to line_4.
            lines = Lines(chain - 1);
            for (int i = 0; i < lines.Length; i++) Set(game, "line_" + (i + 1), lines[i]);
            Set(game, "progress", progress = Make("progress"));
            var burst = Burst("Particles").AddComponent<TBurst>();
            // One star burst per chain position, StarPS_0 up to StarPS_(chain-1); the tests check
            // that the burst at the last position sits on the last linked candy.
            stars = Enumerable.Range(0, chain).Select(i => Burst("StarPS_" + i)).ToArray();
            for (int i = 0; i < chain; i++) Set(burst, "StarPS_" + i, stars[i]);
        });
        player.Wait(0.1f);   // no tilt: no gravity, the candies stay where they are put
    }

    /// <summary>
    /// Creates count line objects named line_1 to line_count, each with a LineController; both
    /// builders use it, so index i of the result is line_(i+1).
    /// </summary>
    static GameObject[] Lines(int count) => Enumerable.Range(1, count).Select(i =>
    {
        var line = Make("line_" + i);
        line.AddComponent<LineController>();
        return line;
    }).ToArray();

    /// <summary>Puts the candies of one kind (kind0, kind1, ...) in a row on y = 0 from x = -3,
    /// 1.5 apart, and every other candy out of the way in two rows above, none touching another.</summary>
    static GameObject[] Row(string kind, int count)
    {
        // Every object with a SpriteRenderer counts as a candy here, templates and clones alike.
        // They are laid out 15 to a row at x = -8 + 1.1·(i mod 15), y = 3 + 1.5·(i div 15), so
        // candy 15 starts the second row at (-8, 4.5), 1.1 apart so none touch.
        var all = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Select(r => r.gameObject).ToList();
        for (int i = 0; i < all.Count; i++) all[i].transform.position = new Vector3(-8 + 1.1f * (i % 15), 3 + 1.5f * (i / 15), 0);
        // Looked up by name after the spread, so the row candies are pulled down to y = 0 from
        // wherever they landed above. count must not exceed the clones of that kind, or Find
        // returns null and the next line throws.
        var row = Enumerable.Range(0, count).Select(i => GameObject.Find(kind + i)).ToArray();
        // Candy i sits at x = -3 + 1.5i: for four that is -3, -1.5, 0 and 1.5, which is why the
        // drags run from -3 to 1.5.
        for (int i = 0; i < count; i++) row[i].transform.position = new Vector3(-3 + 1.5f * i, 0, 0);
        return row;
    }

    /// <summary>
    /// The sprite colour's alpha; the tests read 1 as a linked candy and 0 as an unlinked one.
    /// </summary>
    static float Alpha(string name) => Alpha(GameObject.Find(name));
    static float Alpha(GameObject candy) => candy.GetComponent<SpriteRenderer>().color.a;

    /// <summary>
    /// GetPosition(0) and GetPosition(1) of line i are the two ends of the link from candy i to
    /// candy i + 1.
    /// </summary>
    LineRenderer Line(int i) => lines[i].GetComponent<LineRenderer>();

    // ---- chain games ----

    [Fact]
    public void Mat2ClearsFourOfAKindLinkedByADrag_StarsLinesAndProgress()
    {
        // Dragging across all four kot links them: each is marked, line i joins candy i to candy i
        // + 1, and the fourth star sits on the fourth candy and plays.
        ChainGame<C_torg_mat_2, konfeta_2, C_Particle_2>(4);
        var row = Row("kot", 4);
        player.Drag(-3, 0, 1.5f, 0);
        Assert.All(row, c => Assert.Equal(1, Alpha(c)));
        for (int i = 0; i < 3; i++)
        {
            Near(row[i].transform.position, Line(i).GetPosition(0));
            Near(row[i + 1].transform.position, Line(i).GetPosition(1));
        }
        Near(row[3].transform.position, stars[3].transform.position);
        Assert.True(stars[3].GetComponent<ParticleSystem>().isPlaying);

        player.Wait(0.6f);
        Assert.All(row, c => Assert.True(c == null));
        Assert.Equal(1 - 0.1667f, progress.transform.localScale.x, 4);
        Near(Vector3.zero, Line(0).GetPosition(1));
        NoScriptErrors();
    }

    [Fact]
    public void Mat2ACandyOfAnotherKindBetweenBreaksTheChain()
    {
        ChainGame<C_torg_mat_2, konfeta_2, C_Particle_2>(4);
        var row = Row("kot", 3);
        // enot1 takes kot2's place at x = 0 and kot2 moves on to 1.5. The drag from -3 to -1.5
        // then links kot0 and kot1, and the tap at 1.5 reaches kot2 with the enot standing
        // between.
        GameObject.Find("enot1").transform.position = row[2].transform.position;   // between kot1 and kot2
        row[2].transform.position = new Vector3(1.5f, 0, 0);
        player.Drag(-3, 0, -1.5f, 0);
        Assert.Equal(1, Alpha(row[1]));
        player.Tap(1.5f, 0);   // kot2, behind the enot
        // The enot between blocks the link, so both earlier candies are unmarked and kot2 alone is
        // marked.
        Assert.Equal(0, Alpha(row[0]));
        Assert.Equal(0, Alpha(row[1]));
        Assert.Equal(1, Alpha(row[2]));   // a new chain starts from it
        Near(Vector3.zero, Line(0).GetPosition(1));
        NoScriptErrors();
    }

    [Fact]
    public void Mat2SixClearedRowsEmptyTheProgressBarAndLeaveAfterTwoSeconds()
    {
        // Six rows of four, one per kind, each dragged and given 0.6 s to clear before the next
        // row is laid out.
        ChainGame<C_torg_mat_2, konfeta_2, C_Particle_2>(4);
        foreach (var kind in ChainKinds)
        {
            Row(kind, 4);
            player.Drag(-3, 0, 1.5f, 0);
            player.Wait(0.6f);
        }
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<konfeta_2>());
        // Six clears of one sixth each take the bar to zero within three decimals.
        Assert.Equal(0, progress.transform.localScale.x, 3);
        // The scene change lands between 1.5 and 2.1 s after the last clear: still the test scene
        // at 1.5 s, the splash scene 0.6 s later.
        player.Wait(1.5f);
        Assert.Equal("test", Scene);
        player.Wait(0.6f);
        Assert.Equal("OBTAVEL_Splash", Scene);   // build index 1
        NoScriptErrors();
    }

    [Fact]
    public void Mat5ClearsFiveOfAKindLinkedByADrag()
    {
        ChainGame<C_torg_mat_5, konfeta_5, C_Particle_5>(5);
        var row = Row("pig", 5);
        player.Drag(-3, 0, 3, 0);
        Assert.All(row, c => Assert.Equal(1, Alpha(c)));
        Near(row[3].transform.position, Line(3).GetPosition(0));
        Near(row[4].transform.position, Line(3).GetPosition(1));
        Near(row[4].transform.position, stars[4].transform.position);

        player.Wait(0.6f);
        Assert.All(row, c => Assert.True(c == null));
        Assert.Equal(1 - 0.1667f, progress.transform.localScale.x, 4);
        NoScriptErrors();
    }

    [Fact]
    public void Mat5DraggingBackOverALinkedCandyUnlinksIt_TheChainClosesUp()
    {
        ChainGame<C_torg_mat_5, konfeta_5, C_Particle_5>(5);
        var row = Row("kot", 3);
        // The first drag links kot0, kot1 and kot2 at x = -3, -1.5 and 0. The second touch starts
        // 0.8 above kot2, so it lands on no candy, then moves back onto kot1.
        player.Drag(-3, 0, 0, 0);
        player.Drag(0, 0.8f, -1.5f, 0);   // a new touch beside kot2, back onto kot1
        Assert.Equal(1, Alpha(row[0]));
        Assert.Equal(0, Alpha(row[1]));
        Assert.Equal(1, Alpha(row[2]));
        Near(row[0].transform.position, Line(0).GetPosition(0));
        Near(row[2].transform.position, Line(0).GetPosition(1));   // the chain closes up
        Near(Vector3.zero, Line(1).GetPosition(1));
        NoScriptErrors();
    }

    // ---- C_torg_tutorial ----

    GameObject tube, hat;

    /// <summary>The tutorial machine with the named candies (kind and number) in allCandys on
    /// y = 0, the tube in and the hat down; then 3 s for wave 0 and the tube going out.</summary>
    C_torg_tutorial Tutorial(string scene, params (string name, float x)[] candies)
    {
        // Captured from inside the Build delegate so it can be returned after the wait.
        C_torg_tutorial machine = null;
        Build(() =>
        {
            Physics2D.gravity = Vector2.zero;   // until the hat closes and the tilt takes over
            var selection = Burst("Selection");
            var spawner = Make("Spawner");
            // One template per kind, nine kinds in all (three beyond the chain games' six),
            // parented to the spawner; the spawner and selection are then marked as prefabs for
            // the host.
            foreach (var kind in new[] { "peppa", "enot", "jiraf", "kot", "sobaka", "pig", "lisa", "nosorog", "pantera" })
                Candy(kind, kind + "0", 0, 20, spawner, selection);
            Host.MarkPrefab(selection);
            Host.MarkPrefab(spawner);
            var all = Make("allCandys");
            // A candy's name is its kind plus a trailing digit, so TrimEnd yields the tag (kot2
            // becomes kot); only the digits 1, 2 and 3 are trimmed.
            foreach (var (name, x) in candies) Candy(name.TrimEnd('1', '2', '3'), name, x, 0, all, selection);

            machine = Make("Controller").AddComponent<C_torg_tutorial>();
            machine.candysSpawner = spawner;
            machine.allCandys = all;
            machine.blocker = Make("Blocker");
            machine.lvlRevard = Make("Reward");
            machine.blocker.SetActive(false);
            machine.lvlRevard.SetActive(false);
            machine.hatStopPoint = Make("HatStopPoint", null, 0, 12).transform;
            machine.candyStopPoint = Make("CandyStopPoint", null, 0, 3).transform;
            machine.candysDel = Make("CandysDel").AddComponent<UnityEngine.UI.Text>();
            // timer1 and needPairs share a single Text component.
            machine.timer1 = machine.needPairs = Make("Texts").AddComponent<UnityEngine.UI.Text>();
            // The distance tests rely on this limit: kot1 at -2 and kot2 at 2 are 4 apart and must
            // not link, while in hard mode kot3 at -2 is 2 from kot1.
            machine.selectDistance = 3;
            // The tube starts at y 4.7 and the hat at 12; the wave test expects the tube to come
            // back to this height and the hat to rise above it.
            Set(machine, "tube", tube = Make("Tube", null, 0, 4.7f));
            Set(machine, "hat", hat = Make("Hat", null, 0, 12));
            lines = Lines(2);
            Set(machine, "line1", lines[0]);
            Set(machine, "line2", lines[1]);
            var particles = Burst("Particles");
            var burst = particles.AddComponent<C_Particl>();
            for (int i = 0; i < 3; i++) Set(burst, "StarPS_" + i, Burst("StarPS_" + i, particles));
        }, scene);
        player.Wait(3);
        return machine;
    }

    /// <summary>Hands the candies to the controller one by one, as CandyScript hands it a candy
    /// that the pointer enters.</summary>
    static void Link(bool three, params string[] names)
    {
        // Candies are handed over in the given order, so the first name starts the chain.
        foreach (var candy in names.Select(GameObject.Find))
        {
            // The triple entry point is the one the hard-mode test uses; every other caller links
            // pairs.
            if (three) C_torg_tutorial.Instance.LineCreation3(candy);
            else C_torg_tutorial.Instance.LineCreation2(candy);
        }
    }

    [Fact]
    public void OldTutorialBringsAWaveThroughTubeAndHatForEachLink()
    {
        // Two pairs on the board. Wave 0 adds nothing, so there are four children and the tube is
        // already out above 8.9.
        var machine = Tutorial("Torg_mat_2", ("kot1", -2), ("kot2", -1), ("enot1", 1), ("enot2", 2));
        var board = machine.allCandys.transform;
        Assert.Equal(4, board.childCount);   // wave 0 brings nothing
        Assert.True(tube.transform.position.y > 8.9f);   // out

        foreach (var pair in new[] { new[] { "kot1", "kot2" }, new[] { "enot1", "enot2" } })
        {
            // Children present before the link; anything missing from this list afterwards belongs
            // to the new wave.
            var before = Enumerable.Range(0, board.childCount).Select(board.GetChild).ToList();
            Link(false, pair);
            Assert.Contains("MAGIC_SPELL", Host.Sounds);
            float tubeLowest = 99, hatHighest = 0;
            // Three seconds at 60 frames, tracking the tube's lowest and the hat's highest point.
            // The tube must come back down to its start (4.65 to 4.75) and the hat must rise past
            // 12.95.
            for (int f = 0; f < 60 * 3; f++)
            {
                Host.Frame(1 / 60f);
                tubeLowest = Math.Min(tubeLowest, tube.transform.position.y);
                hatHighest = Math.Max(hatHighest, hat.transform.position.y);
            }
            Assert.InRange(tubeLowest, 4.65f, 4.75f);
            Assert.True(hatHighest > 12.95f);
            var wave = Enumerable.Range(0, board.childCount).Select(board.GetChild).Where(t => !before.Contains(t)).ToList();
            // Each link removes two candies and the wave brings two of one tag, so the board stays
            // at four.
            Assert.Equal(2, wave.Count);
            Assert.Equal(wave[0].tag, wave[1].tag);
            Assert.Equal(4, board.childCount);
        }
        // After two links the deleted counter shows 2 and hp-8 has played, yet the reward stays
        // hidden.
        Assert.Equal("Уничтожено: 2", machine.candysDel.text);
        Assert.Contains("hp-8", Host.Sounds);
        Assert.False(machine.lvlRevard.activeSelf);

        // Waves 3 and 4 bring two pairs, wave 5 two triples; the links are made wherever the
        // waves landed.
        machine.GodMode();
        // Expected wave sizes after each successive link: 4, 4, then 6.
        foreach (int size in new[] { 4, 4, 6 })
        {
            var before = Enumerable.Range(0, board.childCount).Select(board.GetChild).ToList();
            // Links two candies of the first tag that has at least two on the board, wherever the
            // earlier waves dropped them.
            foreach (var candy in before.GroupBy(t => t.tag).First(g => g.Count() >= 2).Take(2)) machine.LineCreation2(candy.gameObject);
            player.Wait(3);
            var wave = Enumerable.Range(0, board.childCount).Select(board.GetChild).Where(t => !before.Contains(t)).ToList();
            Assert.Equal(size, wave.Count);
            // Every tag in the wave comes in multiples of size / 2: pairs for the four-candy
            // waves, triples for the six.
            Assert.All(wave.GroupBy(t => t.tag), kind => Assert.Equal(0, kind.Count() % (size / 2)));
        }
        NoScriptErrors();
    }

    [Fact]
    public void OldTutorialClearingTheLastCandiesSavesTheMachineAndShowsTheReward()
    {
        // Clearing the only pair empties the board and ends the level.
        var machine = Tutorial("Torg_mat_3", ("kot1", -1), ("kot2", 1));
        int heard = Host.Sounds.Count;
        Link(false, "kot1", "kot2");
        player.Wait(0.6f);
        Assert.Equal(0, machine.allCandys.transform.childCount);
        // Outside hard mode the win is saved under the scene name plus Easy and the plain key
        // stays 0; lastOpenedCandymat matches the scene's number here and in the Torg_mat_14 test.
        Assert.Equal(1, PlayerPrefs.GetInt("Torg_mat_3Easy"));
        Assert.Equal(0, PlayerPrefs.GetInt("Torg_mat_3"));
        Assert.Equal(3, C_manager_kandi.Inst.lastOpenedCandymat);
        Assert.False(C_manager_kandi.Inst.allLvlOpenedEasy);
        Assert.True(machine.lvlRevard.activeSelf);
        Assert.True(machine.blocker.activeSelf);
        Assert.False(machine.allCandys.activeSelf);
        // SoundsFrom(heard) holds only the sounds played after the count taken before the link.
        Assert.Contains("Win", SoundsFrom(heard));
        NoScriptErrors();
    }

    [Fact]
    public void OldTutorialHard_AThirdOutOfReachLinksToTheFirst_TheLastMachineOpensAll()
    {
        // Hard mode is set before building. The candies are kot1 at 0, kot2 at 2 and kot3 at -2.
        C_manager_kandi.Inst.hardMode = true;
        Tutorial("Torg_mat_14", ("kot1", 0), ("kot2", 2), ("kot3", -2));
        var first = GameObject.Find("kot1");
        var third = GameObject.Find("kot3");
        Link(true, "kot1", "kot2");
        player.Wait(2.6f);   // the third comes just before the selection's 3 s timeout
        Link(true, "kot3");   // kot3 is 4 from kot2, over selectDistance 3
        Assert.Contains("MAGIC_SPELL", Host.Sounds);
        Near(first.transform.position, Line(1).GetPosition(0));
        Near(third.transform.position, Line(1).GetPosition(1));
        player.Wait(0.6f);
        // Hard mode saves under the plain key and leaves the Easy key at 0; scene 14 also sets
        // allLvlOpened.
        Assert.Equal(1, PlayerPrefs.GetInt("Torg_mat_14"));
        Assert.Equal(0, PlayerPrefs.GetInt("Torg_mat_14Easy"));
        Assert.Equal(14, C_manager_kandi.Inst.lastOpenedCandymat);
        Assert.True(C_manager_kandi.Inst.allLvlOpened);
        NoScriptErrors();
    }

    [Fact]
    public void OldTutorialDoesNotLinkCandiesFartherApartThanSelectDistance()
    {
        // kot1 and kot2 are 4 apart, past selectDistance 3.
        var machine = Tutorial("Torg_mat_2", ("kot1", -2), ("kot2", 2), ("enot1", 5));
        Link(false, "kot1", "kot2");
        Assert.Equal(0, Alpha("kot1"));
        Assert.Equal(1, Alpha("kot2"));   // the chain starts again from it
        Assert.DoesNotContain("MAGIC_SPELL", Host.Sounds);
        // A second later nothing has been cleared and no wave has come, so three candies remain.
        player.Wait(1);
        Assert.Equal(3, machine.allCandys.transform.childCount);
        NoScriptErrors();
    }
}
