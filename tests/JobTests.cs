/*
 * Plays the game end to end as a player would. Each test builds a fresh Play on its own save
 * folder and sends it text commands: tap a labelled button, swipe from a world position in a
 * direction, wait some seconds, or show the screen as lines. It then checks the UI state, the
 * returned or collected lines, the JSON save files and the static GameController fields. Level
 * files named P plus a number belong to mode 1, the mode play starts in, and bare numbers belong
 * to Cascade, mode 0. A test that needs a particular start writes save files in the prepare
 * callback, which runs before the game first loads them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job, played through the player's commands.</summary>
public class JobTests
{
    /// <summary>
    /// Returns the string of the first Text component with this object name; First throws when
    /// there is none, which fails the test.
    /// </summary>
    static string Text(Play p, string name) => Object.FindObjectsOfType<Text>().First(t => t.name == name).text;

    [Fact]
    public void FirstStartCopiesLevelsAndShowsTheMainMenu()
    {
        using var p = new Play();
        // Passing the name as the message makes a failure say which save file is missing.
        foreach (string name in new[] { "1", "2", "3", "P1", "P2", "P3", "gamedata" }) Assert.True(p.Exists(name), name);
        // On a fresh save only P1 is unlocked, and P2 waits for P1 to be won.
        Assert.True(p.Level("P1").enabled);
        Assert.False(p.Level("P2").enabled);
        Assert.Equal(UIManager.State.Main, p.State);
        Assert.Contains("panels: Main menu", p.Do("show"));
    }

    [Fact]
    public void ModeChoiceIsSavedAndRestoredOnTheNextStart()
    {
        using var p = new Play();
        // Choosing Cascade writes mode 0 to gamedata at once, before any level is played.
        p.Do("tap Cascade");
        Assert.Equal(0, p.Data().mode);
        // Start restarts the player on the same folder with the statics back at their first
        // values, so a Mode of 0 here can only come from the save file.
        p.Start();
        Assert.Equal(0, GameController.Mode);
        Assert.Contains("state Main, mode cascade, level 1, \"\"", p.Do("show"));
    }

    [Fact]
    public void WinningAPuzzleLevelShowsTheSummaryAndUnlocksTheNext()
    {
        using var p = new Play();
        p.Do("tap Play");
        // The hint finger starts at (-2, -2), where the winning swipe begins.
        Assert.Contains("finger: level-1 hint at (-2, -2)", p.Do("show"));
        // Takes x from a line such as "finger: level-1 hint at (0.5, -2)". Splitting on '(' and
        // ',' gives the prefix, "0.5" and " -2)", so index 1 is x, and InvariantCulture reads the
        // decimal point on any locale.
        string slid = p.Do("wait 2.5", "show").Single(l => l.StartsWith("finger: level-1 hint at ("));
        float x = float.Parse(slid.Split('(', ',')[1], System.Globalization.CultureInfo.InvariantCulture);
        // After 2.5 s the finger has moved right from -2, but not past 2.
        Assert.InRange(x, -1.99f, 2f);
        // A single swipe to the right wins level 1, and the summary shows 1 swipe against a
        // minimum of 1.
        p.Do("swipe -2 -2 right");
        Assert.Equal(UIManager.State.Win, p.State);
        Assert.Equal("Level 1", Text(p, "Summary level"));
        Assert.Equal("Swipes 1 / 1", Text(p, "Summary swipes"));
        // The win is saved at once: the best swipe count goes into P1 and the unlock flag into P2.
        Assert.Equal(1, p.Level("P1").leastswipes);
        Assert.True(p.Level("P2").enabled);
        // output holds every line from every command so far, so an earlier report can still be
        // checked.
        Assert.Contains("[analytics] LevelCompleted mode=1, level=1, ads=True", p.output);
        p.Do("tap Next");
        Assert.Equal(2, GameController.Level);
        Assert.Equal(3, p.Atoms.Count);
    }

    [Fact]
    public void WinningACascadeLevelPopsTheAtomsAndLightsStars()
    {
        using var p = new Play();
        // Cascade picks mode 0, so Play loads cascade level 1 from the file named 1.
        p.Do("tap Cascade", "tap Play");
        var lines = p.Do("swipe -2 -2 right");
        Assert.Contains("[electrons] 2 flying", lines);
        // In Cascade a win clears the board, with every atom popped.
        Assert.Empty(p.Atoms);
        Assert.Equal(UIManager.State.Win, p.State);
        // Three stars, because the one swipe used did not exceed the level's minimum.
        Assert.Contains("summary stars: ***", p.Do("show"));
        Assert.Equal(1, p.Level("1").leastswipes);
    }

    [Fact]
    public void LosingShowsThePopupsAndTryAgainRestoresTheLevel()
    {
        // The game starts on puzzle level 2 and cascade level 3, because gamedata is written
        // before the first load.
        using var p = new Play(g => g.Write("gamedata", new GameData { currentPuzzle = 2, currentLevel = 3 }));
        // This swipe loses puzzle level 2, which opens the puzzle lost popup over the HUD.
        p.Do("tap Play", "wait 1", "swipe -2 2 right");
        Assert.Equal(UIManager.State.PuzzleLose, p.State);
        Assert.Contains("panels: HUD, Puzzle lost", p.Do("show"));
        // Try again reloads the level as it was, with all three atoms back.
        p.Do("tap Try again", "wait 1");
        Assert.Equal(UIManager.State.InGame, p.State);
        Assert.Equal(3, p.Atoms.Count);

        // Losing in Cascade gives a different state, NoMoreMoves, with its own popup.
        p.Do("tap Back", "tap Cascade", "tap Play", "swipe 4 2 downleft");
        Assert.Equal(UIManager.State.NoMoreMoves, p.State);
        Assert.Contains("panels: HUD, No more moves", p.Do("show"));
    }

    [Fact]
    public void SwipingAnAtomWithoutElectronsOpensTheZeroAtomDialog()
    {
        // Puzzle level 3 holds an atom with no electrons at (-4, -6).
        using var p = new Play(g => g.Write("gamedata", new GameData { currentPuzzle = 3 }));
        p.Do("tap Play", "wait 1", "swipe -4 -6 up");
        Assert.Equal(UIManager.State.Zero, p.State);
        // The swiped empty atom does not move; it is still where it started.
        Assert.Equal(new Vector3(-4, -6, 0), p.Atoms.First(a => a.bits == 0).transform.position);
        p.Do("tap OK");
        Assert.Equal(UIManager.State.InGame, p.State);
    }

    [Fact]
    public void LevelAndPackSelectShowLocksStarsAndLoadLevels()
    {
        // Replaces cascade level 1 with a two-atom level before the game starts.
        using var p = new Play(g => g.WriteLevel("1", 1, new int[0], (0, -2, 1, true), (0, 2, 3, true)));
        // Rewritten after start with a best of 2 against a minimum of 1, keeping the atoms just
        // read back; the level select screen shows this change.
        p.Write("1", new LevelData { enabled = true, leastswipes = 2, minSwipes = 1, elements = p.Level("1").elements });
        p.Do("tap Cascade", "tap Levels", "tap Back");
        Assert.Equal(UIManager.State.Main, p.State);
        p.Do("tap Levels");
        var show = p.Do("show");
        // Only pack 1 is open on this save.
        Assert.Contains("buttons: Pack 1, Pack 2 (off), Pack 3 (off), Back", show);
        // Level 1 earns 2 stars (best 2, minimum 1), out of 32 levels times 3 = 96.
        Assert.Contains("text Pack 1 stars: 2/96", show);
        p.Do("tap Pack 1");
        string buttons = p.Do("show").First(l => l.StartsWith("buttons"));
        // A played level shows its stars, an unplayed one shows none, and levels not yet unlocked
        // are marked off.
        Assert.StartsWith("buttons: Level 1 [1] **., Level 2 [2] ... (off), Level 3 [3] ... (off)", buttons);
        // Level buttons are labelled by number, and tapping 1 loads cascade level 1 with its two
        // atoms.
        p.Do("tap 1", "wait 1");
        Assert.Equal(UIManager.State.InGame, p.State);
        Assert.Equal(2, p.Atoms.Count);
    }

    [Fact]
    public void FinishingAPackUnlocksTheNextPackAndItsLevels()
    {
        using var p = new Play(g =>
        {
            // Puzzle levels 1 to 33 become one-swipe wins: moving the 1 up onto the 2 makes 3,
            // matching the recipe.
            for (int i = 1; i <= 33; i++) g.WriteLevel("P" + i, 1, new[] { 3 }, (0, -2, 1, true), (0, 2, 2, true));
            // Play starts on level 32, the last level of pack 1, since pack 2 covers 33 to 64.
            g.Write("gamedata", new GameData { currentPuzzle = 32 });
        });
        // After the last level of a pack, Next leads to the pack list instead of the next level.
        p.Do("tap Play", "wait 1", "swipe 0 -2 up", "tap Next");
        Assert.Equal(UIManager.State.Packs, p.State);
        Assert.Equal(2, p.Data().puzzlePacksUnlocked);
        Assert.Contains("[analytics] PackUnlocked", p.output);
        var show = p.Do("show");
        Assert.Contains("buttons: Pack 1, Pack 2, Pack 3 (off), Back", show);
        Assert.Contains("text Pack 2 levels: 33-64", show);
        p.Do("tap Pack 2");
        // In the newly opened pack only its first level, 33, is unlocked.
        Assert.StartsWith("buttons: Level 1 [33], Level 2 [0] (off)", p.Do("show").First(l => l.StartsWith("buttons")));
    }

    [Fact]
    public void WinningTheLastLevelShowsTheFinishPanel()
    {
        // Level 3 takes two swipes to win, and Next after it shows the finish panel instead of a
        // level.
        using var p = new Play(g => g.Write("gamedata", new GameData { currentPuzzle = 3 }));
        p.Do("tap Play", "wait 1", "swipe 0 -4 up", "swipe 0 0 up", "tap Next");
        Assert.Equal(UIManager.State.EndOfGame, p.State);
        Assert.Contains("Next try Cascade mode", Text(p, "Finish text"));
    }

    [Fact]
    public void AnAdFollowsEnoughWinsAndTheFirstOneAsksToRemoveAds()
    {
        // nextAd counts down wins before an ad, so 2 means the Next after the second win plays
        // one.
        using var p = new Play(g => g.Write("gamedata", new GameData { nextAd = 2 }));
        p.Do("tap Play", "swipe -2 -2 right");
        // After the first win the countdown has not reached 0, so no ad plays.
        Assert.DoesNotContain("[ad] video", p.Do("tap Next"));
        p.Do("wait 1", "swipe -2 -2 up");
        // The second win brings the countdown on the game controller to 0.
        Assert.Equal(0, p.Scene.gc.nextAd);
        var lines = p.Do("tap Next");
        // Next plays a video ad, then opens the remove-ads question after the level has already
        // moved on to 3.
        Assert.Contains("[ad] video", lines);
        Assert.Equal(UIManager.State.RemoveAdsAsk, p.State);
        Assert.Equal(3, GameController.Level);
        p.Do("tap No");
        Assert.Equal(UIManager.State.InGame, p.State);
    }

    [Fact]
    public void AWatchedAdSkipsTheLevel()
    {
        using var p = new Play();
        // Skip opens the skip dialog instead of moving on directly.
        p.Do("tap Play", "tap Skip");
        Assert.Equal(UIManager.State.SkipLevel, p.State);
        // Watching the rewarded video loads level 2 and unlocks P2, as a win would.
        Assert.Contains("[ad] rewardedVideo", p.Do("tap Watch ad"));
        Assert.Equal(2, GameController.Level);
        Assert.True(p.Level("P2").enabled);
        Assert.Equal(UIManager.State.InGame, p.State);
    }

    [Fact]
    public void TheStoreDeclinesUnpaidAndRemovesAdsWhenPaid()
    {
        using var p = new Play();
        p.Do("tap Store");
        // Services.StorePaid is false here, so the store declines the purchase.
        Assert.Contains("[store] purchase noAds: declined", p.Do("tap Buy"));
        Assert.Equal(UIManager.State.PurchaseError, p.State);
        // A declined purchase leaves adsEnabled true in the save.
        Assert.True(p.Data().adsEnabled);

        Services.StorePaid = true;
        p.Do("tap OK", "tap Buy");
        Assert.Equal(UIManager.State.AdsRemoved, p.State);
        Assert.False(p.Data().adsEnabled);
        // Both the save file and the live game controller turn ads off.
        Assert.False(p.Scene.gc.adsEnabled);
    }

    [Fact]
    public void RestoreWorksOnlyOnApplePlatforms()
    {
        using var p = new Play();
        p.Do("tap Store");
        // On the default platform Restore reaches no store and the Store screen stays.
        Assert.DoesNotContain(p.Do("tap Restore"), l => l.StartsWith("[store]"));
        Assert.Equal(UIManager.State.Store, p.State);

        // On an iPhone player Restore reaches the store, and with nothing bought yet it fails.
        Application.platform = RuntimePlatform.IPhonePlayer;
        p.Do("tap Restore");
        Assert.Equal(UIManager.State.PurchaseError, p.State);
        Services.StorePaid = true;
        // Buys with payment on, returns to the store and restores the one receipt, which removes
        // ads.
        p.Do("tap OK", "tap Buy", "tap OK", "tap Store", "tap Restore");
        Assert.Contains("[store] restore: 1 receipts", p.output);
        Assert.Equal(UIManager.State.AdsRemoved, p.State);
    }

    [Fact]
    public void ScriptedBillingReportsItsResults()
    {
        using var p = new Play();
        p.Do("tap Settings");
        // The Settings billing buttons go through a script that writes its own result lines.
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'noAds', PurchaseFailureReason: PaymentDeclined", p.Do("tap Remove ads"));
        // The default Linux player refuses restore as unsupported, while OSX accepts it.
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer", p.Do("tap Restore purchases"));
        Application.platform = RuntimePlatform.OSXPlayer;
        Assert.Contains("RestorePurchases continuing: True. If no further messages, no purchases available to restore.", p.Do("tap Restore purchases"));
        Services.StorePaid = true;
        Assert.Contains("ProcessPurchase: PASS. Product: 'noAds'", p.Do("tap Remove ads"));
    }

    [Fact]
    public void SettingsToggleSoundShowCreditsAndResetProgress()
    {
        using var p = new Play();
        // Wins a level first, reaches Settings through the win summary's Menu button, then mutes.
        p.Do("tap Play", "swipe -2 -2 right", "tap Menu", "tap Settings", "tap Sound");
        // Muting sets the volume to -80 dB and swaps the icon, and tapping again restores 0 dB.
        Assert.Contains("sound: volume -80 dB, icon Sound off", p.Do("show"));
        p.Do("tap Sound");
        Assert.Contains("sound: volume 0 dB, icon Sound on", p.Do("show"));
        p.Do("tap Credits");
        Assert.Equal(UIManager.State.Credits, p.State);
        // Reset asks for confirmation, and Yes puts the levels back to a first-start save and
        // returns to the main menu.
        p.Do("tap Back", "tap Reset", "tap Yes");
        Assert.Equal(UIManager.State.Main, p.State);
        Assert.Equal(0, p.Level("P1").leastswipes);
        Assert.True(p.Level("P1").enabled);
        Assert.False(p.Level("P2").enabled);
        // The ad countdown restarts at 4 wins.
        Assert.Equal(4, p.Data().nextAd);
    }

    [Fact]
    public void TheRatingPromptShowsOnReachingLevel19()
    {
        using var p = new Play(g =>
        {
            // Puzzle levels 18 and 19 become one-swipe wins, and play starts on 18.
            for (int i = 18; i <= 19; i++) g.WriteLevel("P" + i, 1, new[] { 3 }, (0, -2, 1, true), (0, 2, 2, true));
            g.Write("gamedata", new GameData { currentPuzzle = 18 });
        });
        p.Do("tap Play", "wait 1", "swipe 0 -2 up");
        // Winning 18 alone shows no rating prompt; it appears with Next, on reaching 19.
        Assert.DoesNotContain("[rate box] shown", p.output);
        Assert.Contains("[rate box] shown", p.Do("tap Next"));
    }

    [Fact]
    public void EachTutorialPageLoadsItsLevel()
    {
        using var p = new Play();
        // Basics loads a two-atom lesson with bits 1 and 2.
        p.Do("tap Tutorial", "tap Basics");
        Assert.Contains("panels: Tutorial basics", p.Do("show"));
        Assert.Equal(new[] { 1, 2 }, p.Atoms.Select(a => a.bits).OrderBy(b => b));
        p.Do("tap Show me");
        TutorialCongrats congrats = Object.FindObjectOfType<TutorialCongrats>();
        // In() is called directly to start the congratulation popup's scale animation.
        congrats.In();
        p.Do("swipe -2 -2 right", "wait 1");
        Assert.Contains("text Well done: Well done!", p.Do("show"));
        Assert.Equal(congrats.outScale, (Vector2)congrats.transform.localScale);   // the swipe leaves the popup's own timer running
        p.Do("tap Tutorial 1");
        // Tutorial 1 places its two atoms in a row, Tutorial 2 in a column, and Tutorial 3 uses
        // bits 4 and 8.
        Assert.Equal(new[] { -2f, 2f }, p.Atoms.Select(a => a.transform.position.x).OrderBy(x => x));
        p.Do("tap Tutorial 2");
        Assert.Equal(new[] { -2f, 2f }, p.Atoms.Select(a => a.transform.position.y).OrderBy(y => y));
        p.Do("tap Tutorial 3");
        Assert.Equal(new[] { 4, 8 }, p.Atoms.Select(a => a.bits).OrderBy(b => b));
        // Done returns to the main menu with mode 1 unchanged.
        p.Do("tap Done");
        Assert.Equal(UIManager.State.Main, p.State);
        Assert.Equal(1, GameController.Mode);

        // With Cascade chosen, the Goal tutorial still switches Mode to 1 while it runs.
        p.Do("tap Cascade", "tap Tutorial", "tap Goal");
        Assert.Equal(1, GameController.Mode);
        Assert.Contains("objective: green", p.Do("show"));
        // 0.6 s after Show me, the flick demonstration finger is on screen.
        p.Do("tap Show me", "wait 0.6");
        Assert.Contains(p.Do("show"), l => l.StartsWith("finger: tutorial flick at ("));
        p.Do("tap Done", "tap Tutorial", "tap Cascade tutorial");
        Assert.Equal(new[] { 1, 3 }, p.Atoms.Select(a => a.bits).OrderBy(b => b));
        p.Do("tap Done");
        // Done restores the chosen Cascade mode, 0.
        Assert.Equal(0, GameController.Mode);
    }

    [Fact]
    public void HintsShowOnEarlyLevelsAndTheHintsButtonSlidesTheAtomOrder()
    {
        using var p = new Play();
        p.Do("tap Play", "wait 1");
        var show = p.Do("show");
        // Early puzzle levels open with hint and directions panels over the HUD and the atom order
        // panel slid in.
        Assert.Contains("panels: HUD, Puzzle hint 1, Puzzle directions 1", show);
        Assert.Contains("atom order panel in", show);
        // Hints toggles the atom order panel, out on the first tap and in on the second.
        p.Do("tap Hints");
        Assert.DoesNotContain("atom order panel in", p.Do("show"));
        p.Do("tap Hints");
        Assert.Contains("atom order panel in", p.Do("show"));
    }

    [Fact]
    public void ATouchLightsTheArrowsTowardAtomsInLine()
    {
        using var p = new Play(g => g.Write("gamedata", new GameData { currentPuzzle = 2 }));
        p.Do("tap Play", "wait 1");
        // The touch at (-2, -2) reports arrows only toward atoms in line, whatever direction the
        // swipe takes.
        Assert.Contains("[arrows] up, up-right", p.Do("swipe -2 -2 left"));
        Assert.Contains("arrows: ", p.Do("show"));
    }

    [Fact]
    public void TheEditorPlacesTestsSavesMailsAndLeaves()
    {
        using var p = new Play();
        // A cell is picked by world position and then an atom is placed on it: bits 3 at the
        // origin and bits 4 at (0, -4).
        p.Do("tap Editor", "tap Open editor", "tap Cell 0,0", "tap Atom 3", "tap Cell 0,-4", "tap Atom 4");
        // Reselecting the cell at (2, 2) and tapping Remove takes its atom away again.
        p.Do("tap Cell 2,2", "tap Atom 1", "tap Cell 2,2", "tap Remove");
        Assert.Equal(new[] { 3, 4 }, p.Atoms.Select(a => a.bits).OrderBy(b => b));
        // Two plus taps and one minus leave the yellow tally at 1.
        p.Do("tap + yellow", "tap + yellow", "tap - yellow", "tap - red");
        Assert.Equal("1", Text(p, "Tally yellow"));

        // Test plays the layout: moving the 4 up onto the 3 merges them into 7 (3 ^ 4), and the
        // Test state stays in place of a result.
        p.Do("tap Test", "swipe 0 -4 up");
        Assert.Equal(UIManager.State.Test, p.State);
        Assert.Equal(new[] { 7 }, p.Atoms.Select(a => a.bits));
        // Back in the editor, the layout is as placed, without the merge.
        p.Do("tap Editor");
        Assert.Equal(new[] { 3, 4 }, p.Atoms.Select(a => a.bits).OrderBy(b => b));

        // Save writes the layout to P4, the first free puzzle number after P1 to P3.
        p.Do("tap Save");
        Assert.Equal(new[] { 7 }, p.Level("P4").recipe);
        Assert.Equal(2, p.Level("P4").elements.Count);
        string mail = p.Do("tap Email good level").Single(l => l.StartsWith("[url] mailto:levels@studio.example?subject="));
        // Tapping again must give the very same link.
        Assert.Contains(mail, p.Do("tap Email good level"));
        // Spaces are encoded once, so %20 appears but %2520, an encoded %20, does not, and the
        // body is left as typed.
        Assert.Contains("%20", mail);
        Assert.DoesNotContain("%2520", mail);
        Assert.EndsWith("&body=good level", mail);
        // Leave returns to the menu, keeps the working layout in Ptest and clears the board.
        p.Do("tap Leave");
        Assert.Equal(UIManager.State.Main, p.State);
        Assert.Equal(2, p.Level("Ptest").elements.Count);
        Assert.Empty(p.Atoms);
    }
}
