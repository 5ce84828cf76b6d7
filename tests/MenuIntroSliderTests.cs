/*
 * Opens the real scenes with Open: the menu, the game_1 intro, the level slider and the machine
 * scenes. It drives them with clicks, taps, drags and keys, and saves progress in PlayerPrefs
 * first. Easy-mode keys end in "Easy" and hard-mode keys do not. A finished machine's key
 * "Torg_mat_N" is 1. Its "candyN" value is 1 for a reward still shown and 2 once eaten. The
 * slider's row rests at multiples of 6: level 1 is centred at RowX 0, level 2 at -6 and level 3 at
 * -12, and the tests tell position and progress apart by these values. SoundsFrom(heard) reads
 * only the sounds recorded after a count was taken.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu, the intro and the level slider, through the example's scenes.</summary>
public class MenuIntroSliderTests : GameTest
{
    /// <summary>
    /// Looked up on every use, so after a scene reload it always refers to the new slider.
    /// </summary>
    static ChooseLocation Slider => Find<ChooseLocation>();
    static float RowX => Slider.transform.position.x;
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    /// <summary>
    /// PlayerPrefs.Save writes the values out before the next scene opens and reads them.
    /// </summary>
    static void Save(params (string key, int value)[] prefs)
    {
        foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>Loads the slider and waits until the row rests and Peppa is silent.</summary>
    void StartSlider()
    {
        Open("sliderScene");
        // Waits up to 20 s until Peppa is silent and RowX sits on a multiple of 6, that is, on a
        // level slot.
        Assert.True(WaitFor(() => Slider.GetSpeak() == false && RowX % 6 == 0, 20));
    }

    [Fact]
    public void MenuPlaysTheIntroFirstThenTheSlider_PeppaSpeaks_ExitAsksFirst()
    {
        Open("MainMenu");
        player.Click("Play");
        // With Game1Seen unset, Play leads to the intro rather than the slider.
        Assert.True(WaitFor(() => Scene == "game_1", 2));

        // The intro has been seen: its last line is over, and Back returns to the menu before the switch.
        Assert.True(WaitFor(() => PlayerPrefs.GetInt("Game1Seen") == 1, 20));
        // Escape during the intro returns to the menu, and the seen flag already saved makes the
        // next Play go straight to the slider.
        player.Key(KeyCode.Escape);
        Assert.True(WaitFor(() => Scene == "MainMenu", 2));
        player.Wait(0.5f);
        player.Click("Play");
        Assert.True(WaitFor(() => Scene == "sliderScene", 2));

        Open("MainMenu");
        // The sound count is taken first, so only Peppa's reply is compared.
        int heard = Host.Sounds.Count;
        player.Click("Peppa");
        Assert.Equal(new[] { "hp-27" }, SoundsFrom(heard));

        player.Click("Exit");
        player.Click("No");
        Assert.False(Host.QuitRequested);
        // After No closes the dialog the Yes button is gone, so Click reports it instead of
        // quitting.
        Assert.Equal("no button Yes", player.Click("Yes"));
        player.Click("Exit");
        player.Click("Yes");
        Assert.True(Host.QuitRequested);
        NoScriptErrors();
    }

    [Fact]
    public void IntroWalksInThenSpeaksEachLineForItsClipLength_SavesSeen_EndsInTheSlider()
    {
        Open("game_1");
        var peppa = GameObject.Find("Peppa");
        var peppaTalks = peppa.GetComponent<Animator>();
        var mamaTalks = GameObject.Find("Mama").GetComponent<Animator>();
        var lines = new System.Collections.Generic.List<(string who, float from, float to)>();
        float? since = null;
        string talking = null;
        // Samples who is speaking once per frame and records each run as (who, start, end); the 30
        // s cap stops the loop if the intro never leaves game_1.
        while (Scene == "game_1" && Time.time < 30)
        {
            string now = peppaTalks.GetBool("speak") ? "peppa" : mamaTalks.GetBool("speak") ? "mama" : null;
            if (now != talking)
            {
                if (talking != null) lines.Add((talking, since.Value, Time.time));
                talking = now;
                since = Time.time;
            }
            Host.Frame(player.FrameTime);
        }

        // Peppa's walk ends at x -2.3.
        Assert.Equal(-2.3f, peppa.transform.position.x, 3);
        Assert.Equal(new[] { "peppa", "mama", "peppa" }, lines.Select(l => l.who));
        Assert.Equal(new[] { "hp-2", "f-1", "hp-3", "zvezdy" }, Host.Sounds.Take(4));
        var lengths = new[] { "hp-2", "f-1", "hp-3" }.Select(AudioController.GetSoundsLength).ToArray();
        // Each spoken span must match its clip's length to one decimal place.
        for (int i = 0; i < 3; i++) Assert.Equal(lengths[i], lines[i].to - lines[i].from, 1);
        Assert.True(lines[0].from >= 3.5f, "Peppa speaks only after her walk and half a second");
        Assert.Equal(1, PlayerPrefs.GetInt("Game1Seen"));
        Assert.True(C_manager_kandi.Inst.visitIntro);
        Assert.Equal("sliderScene", Scene);
        NoScriptErrors();
    }

    [Fact]
    public void SkipWorksOnlyOnceTheIntroWasSeen_BackGoesToTheMenu()
    {
        Open("game_1");
        // Before the intro has been seen, Skip is not interactable and Click says so.
        Assert.Equal("Skip is not interactable", player.Click("Skip"));
        player.Key(KeyCode.Escape);
        Assert.True(WaitFor(() => Scene == "MainMenu", 2));

        Save(("Game1Seen", 1));
        Open("game_1");
        Assert.Null(player.Click("Skip"));
        // With Game1Seen saved, Skip reaches the slider within 1.5 s and marks the intro as
        // visited.
        Assert.True(WaitFor(() => Scene == "sliderScene", 1.5f));
        Assert.True(C_manager_kandi.Inst.visitIntro);
    }

    [Fact]
    public void SliderGreetsANewPlayer_DragSnapsToTheNextLevel_TapOpensTheCentredLevel()
    {
        Open("sliderScene");
        Host.Frame(player.FrameTime);
        // A player with no progress hears hp-28 on the first frame and sees all 15 levels locked.
        Assert.Contains("hp-28", Host.Sounds);
        Assert.Equal("15", Text("LevelCount"));
        Assert.True(Slider.zamokArray.All(z => z.activeSelf));
        // The buy button stays disabled while Peppa speaks and becomes interactable once she is
        // silent.
        Assert.False(Slider.buyButton.interactable);
        Assert.True(WaitFor(() => !Slider.GetSpeak(), 5));
        Host.Frame(player.FrameTime);
        Assert.True(Slider.buyButton.interactable);
        Assert.True(PartiklBasicStars.Instance.obj.activeSelf);

        // Dragging left from x 3 to x 1 hides the stars and snaps the row one level on, to -6; the
        // stars come back 0.6 s after it rests.
        player.Drag(3, 0, 1, 0);
        Assert.False(PartiklBasicStars.Instance.obj.activeSelf);
        Assert.True(WaitFor(() => RowX == -6, 2));
        player.Wait(0.6f);
        Assert.True(PartiklBasicStars.Instance.obj.activeSelf);
        // Only the centred item, index 1 at RowX -6, accepts a push.
        Assert.Equal(new[] { 1 }, Object.FindObjectsOfType<ChooseLocation_Item>().Where(i => i.m_isCanPushed).Select(i => i.m_index));
        player.Drag(-3, 0, -2, 0);
        Assert.True(WaitFor(() => RowX == 0, 2));
        player.Wait(0.6f);

        player.Tap(0, 0);
        Assert.True(WaitFor(() => Scene == "Torg_mat_1", 2));
        // This is the level's first play, so levelSecondPlay stays false.
        Assert.False(C_manager_kandi.Inst.levelSecondPlay);
        NoScriptErrors();
    }

    [Fact]
    public void SavedProgressOfTheModeOpensLevels_TheOtherModesKeysDoNot()
    {
        // The easy keys mark levels 1 and 2 finished, with candy 1 eaten and candy 2 still shown;
        // "Torg_mat_1" without a suffix counts only in hard mode.
        Save(("Torg_mat_1Easy", 1), ("candy1Easy", 2), ("Torg_mat_2Easy", 1), ("candy2Easy", 1), ("Torg_mat_1", 1));
        StartSlider();
        // A level's lock hides once its own machine is finished, so only level 3's lock stays up.
        Assert.Equal(new[] { false, false, true }, Slider.zamokArray.Take(3).Select(z => z.activeSelf));
        Assert.Equal(new[] { false, true, false }, Slider.rewardCandyArray.Take(3).Select(r => r.activeSelf));
        Assert.Equal("candyWin", Slider.rewardCandyArray[1].GetComponent<Animator>().state);
        Assert.Equal("3", Text("LevelComplete"));
        // The row opens on the next unfinished level, level 3 at -12, and a player with progress
        // gets no greeting.
        Assert.Equal(-12, RowX);
        Assert.DoesNotContain("hp-28", Host.Sounds);

        // In hard mode only the unsuffixed key counts, so one level is finished and the row rests
        // at -6.
        C_manager_kandi.Inst.hardMode = true;
        StartSlider();
        Assert.Equal(new[] { false, true, true }, Slider.zamokArray.Take(3).Select(z => z.activeSelf));
        Assert.Equal("2", Text("LevelComplete"));
        Assert.Equal(-6, RowX);
    }

    [Fact]
    public void ALockedLevelShakesTheBuyButtonAndSaysSo_ABoughtGameHidesTheButton()
    {
        StartSlider();
        // Level 2 is locked for a new player, so the tap below shakes the buy button and plays
        // hp-23 instead of opening a machine.
        player.Drag(3, 0, 1, 0);
        Assert.True(WaitFor(() => RowX == -6 && !Slider.GetSpeak(), 2));
        player.Wait(0.6f);
        int heard = Host.Sounds.Count;
        player.Tap(0, 0);
        Assert.True(Slider.buyButton.GetComponent<Animator>().GetBool("Shake"));
        Assert.Equal(new[] { "hp-23" }, SoundsFrom(heard));
        player.Wait(1);
        Assert.Equal("sliderScene", Scene);

        Save(("buySuccess", 1));
        // A saved buySuccess hides the buy button when the slider opens.
        StartSlider();
        Assert.False(Slider.buyButton.gameObject.activeSelf);
    }

    [Fact]
    public void ASideTapBringsTheNextLevelIn_ATapOnAnEatenLevelMarksTheReplay()
    {
        // With level 1 finished and its candy eaten, the slider starts on level 2 at -6.
        Save(("Torg_mat_1Easy", 1), ("candy1Easy", 2));
        StartSlider();
        Assert.Equal(-6, RowX);
        // A tap at x -5 brings the level on the left to the centre, and a tap at x 5 brings in the
        // one on the right.
        player.Tap(-5, 0);
        Assert.True(WaitFor(() => RowX == 0 && !Slider.GetSpeak(), 2));
        player.Wait(0.6f);
        player.Tap(5, 0);
        Assert.True(WaitFor(() => RowX == -6 && !Slider.GetSpeak(), 2));
        player.Wait(0.6f);
        player.Tap(-5, 0);
        Assert.True(WaitFor(() => RowX == 0 && !Slider.GetSpeak(), 2));
        player.Wait(0.6f);
        player.Tap(0, 0);
        Assert.True(WaitFor(() => Scene == "Torg_mat_1", 2));
        // The candy of level 1 is already eaten (2), so opening it marks a replay.
        Assert.True(C_manager_kandi.Inst.levelSecondPlay);
    }

    /// <summary>Wins the machine through its reward and returns to the slider.</summary>
    void WinMachine(string machine = "Torg_mat_2")
    {
        // The reward is claimed by calling GetRewardButton directly; a tap at the centre then
        // leaves the machine for the slider.
        Assert.True(WaitFor(() => Scene == machine, 2));
        player.Wait(0.5f);
        C_torg_man_1.Instance.GetRewardButton();
        Assert.True(WaitFor(() => C_torg_man_1.Instance.lvlRevard.activeSelf, 1));
        player.Tap(0, 0);
        Assert.True(WaitFor(() => Scene == "sliderScene", 3));
    }

    [Fact]
    public void AfterAWinTheRewardAppears_TheRowMovesOn_TheLockBreaks()
    {
        // Level 1 is finished, so level 2 can be won by opening its machine directly.
        Save(("Torg_mat_1Easy", 1), ("candy1Easy", 2));
        Open("Torg_mat_2");
        WinMachine();
        Assert.Equal(1, PlayerPrefs.GetInt("Torg_mat_2Easy"));
        int heard = Host.Sounds.Count;
        var reward = Slider.rewardCandyArray[1];
        var zamok = Slider.zamokArray[1];
        // One second back in the slider, the new reward is showing, the row is still at -6 and
        // lock 1 is still up.
        player.Wait(1);
        Assert.True(reward.activeSelf);
        Assert.True(reward.GetComponent<Animator>().GetBool("apear"));
        Assert.Equal(-6, RowX);
        Assert.True(zamok.activeSelf);

        // After about 5.5 s more the row has moved to -12 and lock 1 plays its "destr" animation;
        // one second later it is hidden.
        player.Wait(5.5f);
        Assert.Equal(-12, RowX);
        Assert.True(zamok.GetComponent<Animator>().GetBool("destr"));
        player.Wait(1);
        Assert.False(zamok.activeSelf);
        Assert.Equal(new[] { "hp-13", "hp-14", "hp-30" }, SoundsFrom(heard).Where(s => s.StartsWith("hp")));
        Assert.True(WaitFor(() => !Slider.GetSpeak(), 10));
        // The win is used up once the slider has finished reacting to it.
        Assert.False(C_manager_kandi.Inst.winLevel);

        // The last machine's win: its reward appears too, and the win is used up.
        for (int i = 1; i <= 14; i++) Save(("Torg_mat_" + i + "Easy", 1), ("candy" + i + "Easy", 2));
        Open("Torg_mat_15");
        WinMachine("Torg_mat_15");
        player.Wait(6);
        Assert.True(Slider.rewardCandyArray[14].GetComponent<Animator>().GetBool("apear"));
        Assert.False(C_manager_kandi.Inst.winLevel);
        NoScriptErrors();
    }

    [Fact]
    public void AReplayedWinReturnsToTheReplayedLevel()
    {
        // Both levels are finished and eaten, so the row starts at -12 and is dragged right to
        // level 2 for a replay.
        Save(("Torg_mat_1Easy", 1), ("candy1Easy", 2), ("Torg_mat_2Easy", 1), ("candy2Easy", 2));
        StartSlider();
        Assert.Equal(-12, RowX);
        player.Drag(-3, 0, -1, 0);
        Assert.True(WaitFor(() => RowX == -6 && !Slider.GetSpeak(), 2));
        player.Wait(0.6f);
        player.Tap(0, 0);
        WinMachine();
        int heard = Host.Sounds.Count;
        player.Wait(1);
        // A replayed win keeps the row at -6, clears levelSecondPlay and leaves candy 2 eaten, and
        // only hp-13 and hp-14 are heard, not hp-30.
        Assert.Equal(-6, RowX);
        Assert.False(C_manager_kandi.Inst.levelSecondPlay);
        Assert.Equal(2, PlayerPrefs.GetInt("candy2Easy"));
        player.Wait(6);
        Assert.Equal(new[] { "hp-13", "hp-14" }, SoundsFrom(heard).Where(s => s.StartsWith("hp")));
    }

    [Fact]
    public void TappingARewardMakesPeppaEatIt_SavesItEaten_SaysThanks()
    {
        // Hard mode reads the unsuffixed keys, and candy1 = 1 means the reward is still there to
        // eat.
        C_manager_kandi.Inst.hardMode = true;
        Save(("Torg_mat_1", 1), ("candy1", 1));
        StartSlider();
        player.Drag(-3, 0, -1, 0);
        Assert.True(WaitFor(() => RowX == 0 && !Slider.GetSpeak(), 2));
        player.Wait(0.6f);
        int heard = Host.Sounds.Count;
        player.Tap(0, 0);
        var reward = Slider.rewardCandyArray[0];
        Assert.True(reward.GetComponent<Animator>().GetBool("win"));
        Assert.True(WaitFor(() => !reward.activeSelf, 3));
        // Eating changes candy1 from 1 to 2 and sets the slider's "eat" parameter.
        Assert.Equal(2, PlayerPrefs.GetInt("candy1"));
        Assert.True(Slider.animator.GetBool("eat"));
        player.Wait(4);
        var heardNow = SoundsFrom(heard);
        Assert.Equal("konfeta", heardNow[0]);
        // The thanks can be any of hp-31, hp-32 or hp-33, followed by hp-34.
        Assert.Matches("hp-3[123]", heardNow[1]);
        Assert.Equal("hp-34", heardNow[2]);
        Assert.True(Slider.GetComponent<BoxCollider>().enabled);
        Assert.Equal("sliderScene", Scene);
        NoScriptErrors();
    }

    [Fact]
    public void AudioControllerPlaysASequenceWithPausesAndGaps_ReleaseStopsWhatIsQueued()
    {
        Open("MainMenu");
        string[] lines = { "hp-2", "|| 1.5", "f-1", "||0.5", "hp-3" };
        // Each clip lasts 2.5 s here, so three clips plus pauses of 1.5 and 0.5 give 9.5; pauses
        // are read with or without a space after "||".
        Assert.Equal(2.5f * 3 + 2, AudioController.GetSoundsLength(lines), 3);
        AudioController.PlaySound(lines, 0.5f);
        Assert.Equal(new[] { "hp-2" }, Host.Sounds);
        // The 0.5 gap passed to PlaySound comes on top of the pause, so f-1 starts at 2.5 + 1.5 +
        // 0.5 = 4.5 s, between the checks at 4.4 and 4.6.
        player.Wait(4.4f);
        Assert.Single(Host.Sounds);
        player.Wait(0.2f);
        Assert.Equal(new[] { "hp-2", "f-1" }, Host.Sounds);
        // Release drops what is still queued, so hp-3, due near 8 s, is never heard.
        AudioController.Release();
        player.Wait(5);
        Assert.Equal(2, Host.Sounds.Count);
    }
}
