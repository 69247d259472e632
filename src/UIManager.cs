/*
 * Drives the game's menu and dialog screens through a single State value, and every Display method
 * funnels into ChangeState. ChangeState usually raises the shared Out transition and then grows
 * the panel for the new state to full scale with DOTween. The lose states and Win leave that path
 * early: the lose states pop their own result panel and play its sound, while Win disables the
 * in-game buttons and hands off to the summary manager. The static In, Out and AnimateSkip events
 * let other components react to transitions. Pack listing and unlocking read and write
 * GameController's static progress fields and the per-level JSON files in persistentDataPath.
 */
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public Button ingameRetryButton;
    public Button ingameStoreButton;
    public Button ingameLevelSelectButton;
    public Button ingameBackButton;
    public Button ingameSkipButton;
    public Button ingameHintsButton;
    public GameObject winPanel;
    public GameObject cascadeLosePanel;
    public GameObject puzzleLosePanel;
    public GameObject menuPanel;
    public GameObject optionsPanel;
    public GameObject editorPanel;
    public GameObject pickerPanel;
    public GameObject tutorialPanel;
    public GameObject levelSelectPanel;
    public GameObject levelPackPanel;
    public GameObject confirmPanel;
    public GameObject storePanel;
    public GameObject creditsPanel;
    public GameObject thanksPanel;
    public GameObject failedPanel;
    public GameObject finishPanel;
    public GameObject zeroAtomPanel;
    public GameObject removeAdsAskPanel;
    public GameObject editorSoonPanel;
    public GameObject skipLevelPanel;
    public GameObject getHintPanel;
    public GameObject mainMenuCanvas;
    /// <summary>
    /// One-shot flag that makes the next ChangeState skip UIOut. It is cleared right after that
    /// check, but the lose and Win early returns leave it as it was, so the state change that
    /// follows a loss also skips Out.
    /// </summary>
    private bool skipOut = false;
    /// <summary>
    /// Current UI state, set to Main in Start and replaced by each ChangeState call that is not
    /// rejected.
    /// </summary>
    public State state;
    public ObjectiveManager om;
    public SummaryManager sm;
    private GameController gc;
    /// <summary>
    /// Length in seconds of every panel scale and rotate tween started here.
    /// </summary>
    public float popupDuration = .35f;

    public delegate void Transition();
    /// <summary>
    /// In is raised only when entering InGame, and Out only through UIOut. Both are invoked without
    /// a null check, so raising one with no subscriber throws a NullReferenceException.
    /// </summary>
    public static event Transition In,Out;
    public delegate void Bounce();
    /// <summary>
    /// Raised at the start of both lose popups and, like In and Out, needs at least one subscriber.
    /// </summary>
    public static event Bounce AnimateSkip;
	
    /// <summary>
    /// Caches the GameController singleton. Methods that use gc will fail if they run before Start.
    /// </summary>
    void Start()
    {
        gc = GameController.instance;
        state = State.Main;
    }

    public void DisplayNone()
    {
        ChangeState(State.None);
    }
	
    public void DisplayMainMenu()
    {
        ChangeState(State.Main);
        // Putting the controller in Menu makes a later CancelLevelSelect return to the main menu
        // instead of reloading a level.
        gc.state = GameController.State.Menu;
    }

    public void DisplayCredits()
    {
        ChangeState(State.Credits);
    }
    public void DisplaySettings()
    {
        ChangeState(State.Settings);
    }
    public void DisplayTutorials()
    {
        ChangeState(State.Tutorial);
    }
	
    public void DisplayEditor()
    {
        ChangeState(State.Editor);
    }
	
    public void DisplayPicker()
    {
        ChangeState(State.Picker);
    }
	
    public void DisplayThankYou()
    {
        ChangeState(State.AdsRemoved);
    }
	
    public void DisplayFailedPurchase()
    {
        ChangeState(State.PurchaseError);
    }
	
    public void DisplayZeroAtomDialog()
    {
        //low priority to whish to remove atom dialog
        if (state == State.PuzzleLose || state == State.NoMoreMoves || state == State.Win)
            return;
        // The earlier guard keeps this dialog from replacing a win or lose result that is already
        // showing.
        ChangeState(State.Zero);
    }
	
    public void DisplayStore()
    {
        ChangeState(State.Store);
    }
	
    public void DisplayConfirmation()
    {
        ChangeState(State.Confirm);
    }
	
    public void DisplayFinish()
    {
        ChangeState(State.EndOfGame);
        gc.state = GameController.State.Menu;
    }
	
    public void DisplayLevelSelect()
    {
        ChangeState(State.Levels);
    }

    public void DisplayPackSelect()
    {
        ChangeState(State.Packs);
    }
	
    public void DisplayIngameUI()
    {
        ChangeState(State.InGame);
    }
    public void DisplayRemoveAdsAsk()
    {
        ChangeState(State.RemoveAdsAsk);
    }	
	
    public void DisplayEditorSoon()
    {
        ChangeState(State.EditorSoon);
    }
    public void DisplaySkipLevel()
    {
        ChangeState(State.SkipLevel);
    }
    public void PuzzleLose()
    {
        AnimateSkip();
        // Grows the panel from the zero scale and -90 degree rotation that ResetDialogRotation
        // leaves behind, so it spins upright while growing.
        puzzleLosePanel.transform.DOScale(Vector2.one, popupDuration);
        puzzleLosePanel.transform.DORotate(Vector3.zero, popupDuration);
        puzzleLosePanel.GetComponent<AudioSource>().Play();
        // The objective animation starts 0.3 seconds later, after the popup has begun.
        om.SetAnimationDelay(0.3f);
        om.Animate();
    }

    public void CascadeLose()
    {
        AnimateSkip();
        cascadeLosePanel.transform.DOScale(Vector2.one, popupDuration);
        cascadeLosePanel.transform.DORotate(Vector3.zero, popupDuration);
        cascadeLosePanel.GetComponent<AudioSource>().Play();
    }
	
    public void CancelSkipLevel()
    {
        // Reloads the current level without changing the UI state.
        gc.LoadLevel();
    }
	
    public void CancelLevelSelect()
    {
        // state = ingame
        if (gc.state == GameController.State.Idle)
        {
            // An Idle controller means a level was in progress, so cancelling reloads it and
            // returns to the in-game UI.
            gc.LoadLevel();
            ChangeState(State.InGame);
        }
        // state = menu
        else
        {
            ChangeState(State.Main);
        }
    }

    public void UIOut()
    {
        Out();
    }
	
    /// <summary>
    /// Toggles all six in-game buttons together. Win turns them off, and nothing here turns them
    /// back on.
    /// </summary>
    public void IngameButtons(bool interactable)
    {
        ingameRetryButton.interactable = interactable;
        ingameStoreButton.interactable = interactable;
        ingameLevelSelectButton.interactable = interactable;
        ingameBackButton.interactable = interactable;
        ingameSkipButton.interactable = interactable;
        ingameHintsButton.interactable = interactable;
    }
	
    /// <summary>
    /// Applies a transition in a fixed order. It first runs side effects keyed on the old state,
    /// then applies the Test-mode rejections, stores the new state, handles the lose and Win
    /// shortcuts, raises Out unless suppressed, and finally grows the new state's panel.
    /// </summary>
    public void ChangeState(State newState)
    {
        if (state == newState) // If UI element is tapped twice, skip the out-animation
            skipOut = true;

        // FindObjectOfType searches the scene on every exit from InGame, including repeated InGame
        // requests. If no DirectionUIManager exists, this throws.
        if (state == State.InGame) //reset if coming from ingame
            GameObject.FindObjectOfType<DirectionUIManager>().ResetDirectionUI();
		
        // In the tutorial you can double-tap to win
        if (state == State.Test && newState == State.Win)
            return;
		
        // In the tutorial you can not lose
        if (state == State.Test && newState == State.NoMoreMoves)
            return;
		
        // Returning here leaves state as Test, so no lose panel appears and no transition runs.
        if (state == State.Test && newState == State.PuzzleLose)
            return;
		
        // In the tutorial you can't get to an editor
        if (state == State.Test && newState == State.Editor)
        {
            // The state still changes to Editor but without Out. Editor and Test both grow the
            // same editorPanel, so it simply stays up.
            skipOut = true;
        }
		
        // From EOG to menu: highlight the new active mode
        if (state == State.EndOfGame && newState == State.Main)
        {
            // Only this one path refreshes the mode highlight, so reaching Main from any other
            // state skips it.
            GameObject.FindObjectOfType<SelectMode>().HighlightModes();
        }

        // State is stored before the switch, so the lose states and Win are recorded even though
        // they return early.
        state = newState;
        switch (state)
        {
            case State.NoMoreMoves:
                CascadeLose();
                // CascadeLose supplies its own popup, and the flag stays true after the return.
                skipOut = true;
                return;
            case State.PuzzleLose:
                PuzzleLose();
                // Same early exit as NoMoreMoves, for the puzzle lose panel.
                skipOut = true;
                return;
            default:
                // Entering Test never raises Out, so the editor-to-test switch happens without the
                // exit transition.
                if (state == State.Test)
                    skipOut = true;
                break;
        }

        if (state == State.Win)
        {
            // Win grows no panel here; the summary manager shows the result. skipOut is left
            // untouched.
            IngameButtons(false);
            sm.DisplaySummary(true);
            gc.nextAd--; //give back the life for winning
            return;
        }

        if (skipOut == false) // Don't show UI transition when state is internal (two same state inputs to advance dialog)
            UIOut();
        // Reset here so suppression lasts for only one transition.
        skipOut = false;

        // newState equals state at this point. States with no case, such as None, only trigger
        // Out.
        switch (newState)
        {
            case State.InGame:
                In();
                break;

            case State.Main:
                menuPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.Levels:
                levelSelectPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.Packs:
                UpdatePackUI();
                levelPackPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.Credits:
                creditsPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.Settings:
                optionsPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.Editor:
                editorPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.Test:
                // Test reuses the editor panel rather than a panel of its own.
                editorPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.Picker:
                pickerPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.Tutorial: // show tutorial
                tutorialPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.Confirm: // show confirmation dialog
                confirmPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.Store: // show store
                storePanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.AdsRemoved: // show thank you dialog
                thanksPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.PurchaseError: // show failed panel
                failedPanel.transform.DOScale(Vector2.one, popupDuration);
                break;

            case State.Zero: // show zero atom dialog
                zeroAtomPanel.transform.DOScale(Vector2.one, popupDuration);
                zeroAtomPanel.GetComponent<AudioSource>().Play();
                break;

            case State.EndOfGame:
                // Assumes the finish panel has at least two Text children. The second one gets the
                // message, which points Mode 0 players to Puzzle and any other mode to Cascade.
                var textz = finishPanel.GetComponentsInChildren<Text>();
                if (GameController.Mode == 0)
                {
                    textz[1].text = "<color=#c0c0c0>Coming Soon! </color>\n\nNext try Puzzle mode. \nOr...\nReplay these levels to get all the stars!";
                }
                else
                {
                    textz[1].text = "<color=#c0c0c0>Coming Soon! </color>\n\nNext try Cascade mode.\nand see if you can get\nall the stars!";
                }
                finishPanel.transform.DOScale(Vector2.one, popupDuration);
                break;
            case State.RemoveAdsAsk:
                removeAdsAskPanel.transform.DOScale(Vector2.one, popupDuration);
                break;
            case State.EditorSoon:
                editorSoonPanel.transform.DOScale(Vector2.one, popupDuration);
                break;
            case State.SkipLevel:
                skipLevelPanel.transform.DOScale(Vector2.one, popupDuration);
                break;
        }
    }
    /// <summary>
    /// Numbers the packs from 1 in gc.packs order, and pack n covers levels start to end. For
    /// example, with packSize 10, pack 3 gives start 3 + 9 × 2 = 21 and end 30. Modes other than 0
    /// and 1 change nothing.
    /// </summary>
    public void UpdatePackUI()
    {
        //update start and endlevel TEXT'S for all packs.
        int levelS = 1;
        int stars = 0;
        if (GameController.Mode == 0)
        {
            foreach (PackUIController cascadePack in gc.packs)
            {
                //lock or unlock pack
                if (levelS > GameController.cascadePacksUnlocked)
                {
                    // Any pack numbered above the unlocked count is locked; with
                    // cascadePacksUnlocked at 2, packs 3 and up are locked.
                    cascadePack.Lock(true);
                }
                else
                {
                    cascadePack.Lock(false);
                }
                int start = levelS + (GameController.packSize - 1) * (levelS - 1);
                int end = GameController.packSize * levelS;
                cascadePack.LevelDescription(start, end);
                //now the star quantity - maximum are packSize * 3
                stars = GetPackStarQty(start, end);
                // GetPackStarQty stops at the first missing level file, so the total only covers
                // levels from the pack start up to the first one without saved data.
                cascadePack.StarQuantity(stars, GameController.packSize);
                levelS++;
                //deactivate puzzle image
                cascadePack.puzzleImage.enabled = false;
                // Cascade packs show the star tally and hide the puzzle image, and puzzle packs
                // below do the reverse.
                cascadePack.starImage.enabled = true;
                cascadePack.starQuantity.enabled = true;
            }
        }
        else if (GameController.Mode == 1)
        {
            foreach (PackUIController puzzlePack in gc.packs)
            {
                //lock or unlock pack
                if (levelS > GameController.puzzlePacksUnlocked)
                {
                    puzzlePack.Lock(true);
                }
                else
                {
                    puzzlePack.Lock(false);
                }
                int start = levelS + (GameController.packSize - 1) * (levelS - 1);
                int end = GameController.packSize * levelS;
                // Puzzle packs get level ranges and locks but no star count.
                puzzlePack.LevelDescription(start, end);
                levelS++;
                //deacrivate count
                puzzlePack.puzzleImage.enabled = true;
                puzzlePack.starImage.enabled = false;
                puzzlePack.starQuantity.enabled = false;
            }
        }
    }
    /// <summary>
    /// Integer division gives the pack number. For example, Level 20 with packSize 10 gives 20 / 10
    /// + 1 = 3. The unlocked count only ever grows, while the last-opened pack is always
    /// overwritten.
    /// </summary>
    public void UnlockPack()
    {
        // calculate lvl: current level / packsize + 1
        int lvl = (GameController.Level / GameController.packSize) + 1;
		
        // do according to mode
        switch(GameController.Mode)
        {
            // cascade
            case 0:
                if (lvl > GameController.cascadePacksUnlocked)
                {
                    GameController.cascadePacksUnlocked = lvl;
                }
                GameController.cascadePack = lvl; // save last pack no. opened
                break;
            //puzzle
            case 1:
                if (lvl> GameController.puzzlePacksUnlocked)
                {
                    GameController.puzzlePacksUnlocked = lvl;
                }
                GameController.puzzlePack = lvl;               
                break;
        }
        //save to file
        gc.SaveGameData();
        // Animates the pack just recorded at index pack number minus 1. gc.packs must therefore
        // hold at least that many entries, or the indexing fails.
        switch (GameController.Mode)
        {
            // cascade
            case 0:
                gc.packs[GameController.cascadePack - 1].Animate();
                break;
            //puzzle
            case 1:
                gc.packs[GameController.puzzlePack - 1].Animate();
                break;
        }
    }

    /// <summary>
    /// Reads each level file named after its level number and sums its stars. As a side effect it
    /// overwrites the shared gc.levelData, which is left holding the last file read.
    /// </summary>
    private int GetPackStarQty(int start, int end)
    {
        int stars = 0;
        for (int i = start; i <= end; i++) {
            string fileName = Application.persistentDataPath + "/" + i.ToString() + ".json";
            if (!File.Exists(fileName)) {
                // This break means a gap ends the count, so later levels in the pack are not read
                // even if their files exist.
                break;
            }
            //read it
            string json = File.ReadAllText(fileName);
            //overwrite it to gc
            JsonUtility.FromJsonOverwrite(json, gc.levelData);
            //increase star value if possible
            if (gc.levelData.leastswipes == gc.levelData.minSwipes) {
                // The three checks are exclusive, so each level adds at most 3. For example,
                // minSwipes 5 with leastswipes 6 adds 2, and leastswipes 8 or more adds nothing.
                stars = stars + 3;
            }
            if (gc.levelData.leastswipes == (gc.levelData.minSwipes + 1)) {
                stars = stars + 2;
            }
            if (gc.levelData.leastswipes == (gc.levelData.minSwipes + 2)) {
                stars = stars + 1;
            }
        }
        return stars;
    }

    public void ResetWinAndLosePanels()
    {
        // Each of the three tweens calls ResetDialogRotation when it completes, so that method,
        // including sm.ResetSummary, runs three times.
        winPanel.transform.DOScale(Vector2.zero, popupDuration).SetEase(Ease.OutQuart).OnComplete(ResetDialogRotation);
        cascadeLosePanel.transform.DOScale(Vector2.zero, popupDuration).SetEase(Ease.OutQuart).OnComplete(ResetDialogRotation);
        puzzleLosePanel.transform.DOScale(Vector2.zero, popupDuration).SetEase(Ease.OutQuart).OnComplete(ResetDialogRotation);
    }

    private void ResetDialogRotation()
    {
        // The -90 degree z rotation is the starting pose from which PuzzleLose and CascadeLose
        // rotate back to zero.
        winPanel.transform.rotation = Quaternion.Euler(new Vector3(0,0,-90));
        cascadeLosePanel.transform.rotation = Quaternion.Euler(new Vector3(0,0,-90));
        puzzleLosePanel.transform.rotation = Quaternion.Euler(new Vector3(0,0,-90));

        // for level select and store:
        levelSelectPanel.transform.rotation = Quaternion.Euler(Vector3.zero);
        // Level select and store are set upright, unlike the result panels.
        storePanel.transform.rotation = Quaternion.Euler(Vector3.zero);
        sm.ResetSummary();
    }

    /// <summary>
    /// Test, NoMoreMoves, PuzzleLose and Win get special handling in ChangeState.
    /// </summary>
    public enum State
    {
        None,
        Main,
        InGame,
        Levels,
        Packs,
        Store,
        Settings,
        Editor,
        Picker,
        Test,
        Tutorial,
        Credits,
        Confirm,
        EndOfGame,
        AdsRemoved,
        PurchaseError,
        Zero,
        NoMoreMoves,
        PuzzleLose,
        Win,
        RemoveAdsAsk,
        EditorSoon,
        SkipLevel
    }
}
