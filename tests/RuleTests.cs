/*
 * Checks single rules of the game through the same Play driver: merge judging, stars, pack ranges,
 * save upgrades, editor numbering, refused swipes, electron pops, state guards, redirecting tiles,
 * panel transitions and small animations. Some tests set scene objects or statics directly, such
 * as GameController.Level, an atom's isPopping or a hint's state, to reach a case at once.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Returns the first line of a fresh show that starts with start, or null when none does, so a
    /// missing line can be asserted.
    /// </summary>
    static string Line(Play p, string start) => p.Do("show").FirstOrDefault(l => l.StartsWith(start));

    [Fact]
    public void TheRecipeMatchesColoursByElectronCountAndAllZeroLoses()
    {
        using var p = new Play(g =>
        {
            g.WriteLevel("P1", 1, new[] { 3 }, (0, -2, 1, true), (0, 2, 4, true));
            // In P2, moving the 1 up onto the other 1 gives 1 ^ 1 = 0, and with the third atom
            // already 0 every atom is empty.
            g.WriteLevel("P2", 1, new[] { 3 }, (0, -2, 1, true), (0, 2, 1, true), (2, 2, 0, true));
        });
        p.Do("tap Play", "swipe 0 -2 up");
        Assert.Equal(UIManager.State.Win, p.State);   // 1 ^ 4 = 5, green like the recipe's 3
        p.Do("tap Next", "wait 1", "swipe 0 -2 up");
        Assert.Equal(UIManager.State.PuzzleLose, p.State);
        Assert.All(p.Atoms, a => Assert.Equal(0, a.bits));
    }

    [Fact]
    public void StarsCountSwipesOverTheMinimum()
    {
        using var p = new Play(g =>
        {
            // Cascade levels 1 to 4 have a minimum of 3 and bests of 3, 4, 5 and 6. A star is lost
            // per swipe over the minimum, giving 3, 2, 1 and 0 stars, 6 out of 96.
            for (int i = 1; i <= 4; i++)
                g.Write(i.ToString(), new LevelData { enabled = true, minSwipes = 3, leastswipes = 2 + i });
            g.Write("gamedata", new GameData { mode = 0 });
        });
        p.Do("tap Levels");
        Assert.Equal("text Pack 1 stars: 6/96", Line(p, "text Pack 1 stars"));
        p.Do("tap Pack 1");
        Assert.StartsWith("buttons: Level 1 [1] ***, Level 2 [2] **., Level 3 [3] *.., Level 4 [4] ...", Line(p, "buttons"));

        // Level 1 is rewritten after start with a minimum of 0, so one swipe is one over the
        // minimum and earns two stars.
        p.WriteLevel("1", 0, new int[0], (0, -2, 1, true), (0, 2, 3, true));
        p.Do("tap 1", "wait 1", "swipe 0 -2 up");
        Assert.Equal("summary stars: **.", Line(p, "summary stars"));
    }

    [Fact]
    public void PacksCoverTheirLevelRangesAndOpenByMode()
    {
        // Two cascade packs are open, but play starts in puzzle mode, which keeps its own count,
        // so only pack 1 opens there.
        using var p = new Play(g => g.Write("gamedata", new GameData { cascadePacksUnlocked = 2 }));
        p.Do("tap Levels");
        Assert.Equal("buttons: Pack 1, Pack 2 (off), Pack 3 (off), Back", Line(p, "buttons"));
        // Each pack spans 32 levels, so pack 3 covers 65 to 96.
        Assert.Equal("text Pack 3 levels: 65-96", Line(p, "text Pack 3 levels"));
        Assert.Null(Line(p, "text Pack 1 stars"));
        p.Do("tap Back", "tap Cascade", "tap Levels");
        Assert.Equal("buttons: Pack 1, Pack 2, Pack 3 (off), Back", Line(p, "buttons"));
        Assert.Equal("text Pack 2 levels: 33-64", Line(p, "text Pack 2 levels"));
    }

    [Fact]
    public void StartingKeepsProgressAndANewVersionResetsIt()
    {
        using var p = new Play();
        p.Write("P2", new LevelData { enabled = true, leastswipes = 4 });
        // With P2 given progress and P1 deleted, the next Start keeps P2 as it is and puts P1
        // back.
        System.IO.File.Delete(p.Path("P1"));
        p.Start();
        Assert.True(p.Level("P1").enabled);
        Assert.True(p.Level("P2").enabled);
        Assert.Equal(4, p.Level("P2").leastswipes);

        // A save from version 0 makes Start reset the level files to their first-start state and
        // write version 1.
        p.Write("gamedata", new GameData { version = 0 });
        p.Start();
        Assert.False(p.Level("P2").enabled);
        Assert.Equal(0, p.Level("P2").leastswipes);
        Assert.True(p.Level("1").enabled);
        Assert.Equal(1, p.Data().version);
    }

    [Fact]
    public void SavingFromTheEditorTakesTheFirstFreeNumber()
    {
        // P5 exists but is empty, so editor saves go to P4 and then skip to P6, leaving P5
        // untouched.
        using var p = new Play(g => g.WriteLevel("P5", 1, new int[0]));
        p.Do("tap Editor", "tap Open editor", "tap Cell 0,0", "tap Atom 1", "tap Save", "tap Save");
        Assert.Single(p.Level("P4").elements);
        Assert.Single(p.Level("P6").elements);
        Assert.Empty(p.Level("P5").elements);
    }

    [Fact]
    public void SwipesAreRefusedWhenShortFixedOutOfLineOrWhileAnAtomIsPopping()
    {
        // A movable 1 at (0, -2), a fixed 2 at (0, 2), and a movable 4 at (2, 0), up-right of the
        // 1.
        using var p = new Play(g => g.WriteLevel("P1", 1, new[] { 7 }, (0, -2, 1, true), (0, 2, 2, false), (2, 0, 4, true)));
        // Each is refused: the swipe with the extra argument 10 (the short case), a swipe down
        // with no atom in line, and a swipe on the fixed atom.
        p.Do("tap Play", "wait 1", "swipe 0 -2 up 10", "swipe 0 -2 down", "swipe 0 2 down");
        Assert.Equal(0, GameController.SwipesUsed);
        // While any atom is popping, even a swipe toward another atom is refused.
        p.Atoms.First(a => a.bits == 2).isPopping = true;
        p.Do("swipe 0 -2 upright");
        Assert.Equal(0, GameController.SwipesUsed);
        p.Atoms.First(a => a.bits == 2).isPopping = false;
        p.Do("swipe 0 -2 upright");
        Assert.Equal(1, GameController.SwipesUsed);
        // Once popping ends the swipe counts: the 1 onto the 4 gives 5, and the fixed 2 stays.
        Assert.Equal(new[] { 2, 5 }, p.Atoms.Select(a => a.bits).OrderBy(b => b));
    }

    [Fact]
    public void APopEmitsAPairForEachBitOfTheXorAndElectronsPopOtherAtoms()
    {
        using var p = new Play(g => g.WriteLevel("2", 1, new int[0], (0, -2, 3, true), (0, 2, 6, true), (3, 2, 4, true), (0, 6, 1, true)));
        p.Do("tap Cascade");
        // Set directly so that tap Play loads cascade level 2.
        GameController.Level = 2;
        p.Do("tap Play", "wait 1");
        // 3 ^ 6 = 5, binary 101, has two set bits, so the pop sends out two pairs, 4 electrons,
        // and these empty the board.
        Assert.Contains("[electrons] 4 flying", p.Do("swipe 0 -2 up"));
        Assert.Empty(p.Atoms);
        Assert.Equal(UIManager.State.Win, p.State);
    }

    [Fact]
    public void ChangeStateKeepsResultsInTestAndUnderTheZeroDialog()
    {
        using var p = new Play();
        p.Do("tap Editor", "tap Open editor", "tap Test");
        // In the editor's Test state, result states are ignored and Test stays.
        p.Scene.ui.ChangeState(UIManager.State.Win);
        p.Scene.ui.ChangeState(UIManager.State.PuzzleLose);
        p.Scene.ui.ChangeState(UIManager.State.NoMoreMoves);
        Assert.Equal(UIManager.State.Test, p.State);

        p.Do("tap Editor", "tap Leave", "tap Play", "swipe -2 -2 right");
        // After a win, the zero-atom dialog does not replace the Win state.
        p.Scene.ui.DisplayZeroAtomDialog();
        Assert.Equal(UIManager.State.Win, p.State);
    }

    [Fact]
    public void TurnAndSplitterRedirectAMovingAtom()
    {
        using var p = new Play(g => g.WriteLevel("P1", 1, new[] { 3 }, (0, -2, 1, true), (0, 2, 2, true)));
        p.Do("tap Play", "wait 1");
        // A Turn tile with a 0.5 radius collider at (2, -2), to the right of the atom at (0, -2).
        var turn = new GameObject("Turn");
        turn.AddComponent<CircleCollider2D>().radius = 0.5f;
        turn.AddComponent<TurnBehaviour>();
        turn.transform.position = new Vector3(2, -2, 0);
        Atom atom = p.Atoms.First(a => a.bits == 1);
        p.Do("swipe 0 -2 right");
        // Swiped right, the atom stops at the tile's x of 2 (to 3 places) and heads down past y
        // -4.
        Assert.Equal(2, atom.transform.position.x, 3);
        Assert.True(atom.transform.position.y < -4);
        Assert.False(atom.gameObject.activeSelf);   // reset once off screen, and the game judged
        Assert.Equal(UIManager.State.PuzzleLose, p.State);

        p.Do("tap Try again", "wait 1");
        turn.transform.position = new Vector3(-2, -2, 0);
        // The Turn component is destroyed first so only the Splitter acts on the same object.
        Object.Destroy(turn.GetComponent<TurnBehaviour>());
        turn.AddComponent<SplitterBehaviour>();
        atom = p.Atoms.First(a => a.bits == 1);
        p.Do("swipe 0 -2 left");
        Assert.Equal(-2, atom.transform.position.x, 3);
        Assert.True(atom.transform.position.y < -4);
    }

    [Fact]
    public void TransitionsMovePanelsInAndOut()
    {
        using var p = new Play();
        // The HUD is the hint panel's parent, and the top bar is the level text's parent.
        GameObject hud = p.Scene.hints.transform.parent.gameObject;
        Transform bar = p.Scene.gc.levelText.transform.parent;
        p.Do("tap Play");
        // Play scales the HUD in, slides the bar to (0, 0) and shrinks the menu below 0.01; Back
        // reverses all three, with the bar at (0, 200).
        Assert.Equal(Vector2.one, (Vector2)hud.transform.localScale);
        Assert.Equal(Vector2.zero, bar.GetComponent<RectTransform>().anchoredPosition);
        Assert.True(p.Scene.ui.menuPanel.transform.localScale.x < 0.01f);
        p.Do("tap Back");
        Assert.True(hud.transform.localScale.x < 0.01f);
        Assert.Equal(new Vector2(0, 200), bar.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(Vector2.one, (Vector2)p.Scene.ui.menuPanel.transform.localScale);
    }

    [Fact]
    public void SmallSceneComponentsAnimateAndRecover()
    {
        using var p = new Play(g => g.Write("gamedata", new GameData { currentPuzzle = 2 }));
        // Pausing the engine mutes the camera's music, and 3 s after resuming it plays at full
        // volume again.
        AudioSource music = Camera.main.GetComponent<AudioSource>();
        Engine.Pause(true);
        Assert.True(music.mute);
        Engine.Pause(false);
        p.Do("wait 3");
        Assert.False(music.mute);
        Assert.Equal(1, music.volume);

        var spinner = new GameObject("Spinner").AddComponent<Rotation>();
        // With a speed of 90 the spinner has turned by the end of the wait.
        spinner.speed = 90;
        p.Do("tap Play", "wait 1");
        Assert.NotEqual(0, spinner.transform.rotation.eulerAngles.z);

        // An order hint set to state Two turns to 315 degrees, that is -45, within 0.1 s.
        p.Scene.hints.two.state = AtomOrderState.State.Two;
        p.Do("wait 0.1");
        Assert.Equal(315, p.Scene.hints.two.transform.rotation.eulerAngles.z, 3);

        Transform skip = p.Scene.ui.ingameSkipButton.transform;
        p.Do("swipe -2 2 right");
        Assert.Equal(UIManager.State.PuzzleLose, p.State);
        // Entering PuzzleLose a second time animates the skip button's scale: not full size after
        // 0.6 s, back at 1 after 1.6 s.
        p.Scene.ui.ChangeState(UIManager.State.PuzzleLose);
        p.Do("wait 0.6");
        Assert.NotEqual(Vector3.one, skip.localScale);
        p.Do("wait 1");
        Assert.Equal(Vector3.one, skip.localScale);

        p.Do("tap Back", "tap Tutorial", "tap Basics", "swipe -2 -2 right");
        Text wellDone = Object.FindObjectsOfType<Text>().First(t => t.name == "Well done");
        // The Well done text is fully opaque after the lesson's winning swipe.
        Assert.Equal(1, wellDone.color.a);
    }
}
