using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;

// One script to rule the whole game, while there are other managers
// for specific parts, this class allows for a flexible game flows 
// because of its direct communication with the in game objects. Also
// contains the most statuses in the game definitely too many.

public class GameController : MonoBehaviour {

    public enum State {
        Menu,
        Tutorial,
        Idle
    }

    public static GameController instance;
    public static int Mode {
        get {
            return mode;
        }
        set {
            mode = value;
        }
    }
    private static int mode = 1;

    public static int Level {
        get {
            return level;
        }
        set {
            level = value;
        }
    }

    public static int MinSwipes {
        get {
            return minSwipes;
        }
        set {
            minSwipes = value;
        }
    }

    public static int SwipesUsed {
        get {
            return swipesUsed;
        }
        set {
            swipesUsed = value;
        }
    }

    // Pool has a base amount of instances already instantiated  
    [Header("Instances")]
    public GameObject atomic;
    public GameObject electron;
    [HideInInspector]
    public List<GameObject> electrons;
    [Header("")]
    public Transform particleRoot;
    [HideInInspector]
    public Dictionary<int, Atom> atoms;

    // Needed to save level progression in ploy mode
    [Header("Progression Numbers")]
    public static int packSize = 32;
    public static int level; // In polish mode hold none puzzle level
    public static int puzzleLevel;
    public static int cascadePack = 1;
    public static int cascadePacksUnlocked = 1;
    public static int cascadeLevel;
    public static int puzzlePack = 1;
    public static int puzzlePacksUnlocked = 1;

    [Header("Level")]
    public int version = 1;

    [Header("Pool Size")]
    public int electronPoolAmount = 20;
    public int atomPoolAmount = 35;
    public bool willGrow = true;

    [Header("UI Elements")]
    public UnityEngine.UI.Text levelText;

    [Header("Audio")]
    public AudioSource transitionSound;
    public bool disableAds;

    // Serializable classes used as a database to save and load levels
    [Header("Data Containers")]
    public LevelData levelData;
    public GameData gameData;
    // Status to make sure no unlegal actions are made when the game is changing
    [HideInInspector]
    public State state = State.Menu;
    // Data driven puzzle game variable
    [HideInInspector]
    public List<int> recipe;
    // Variables to determine when an ad should play (one ad in every n continues)
    private int playsToNextAd = 5;
    [HideInInspector]
    public int nextAd;
    [HideInInspector]
    [Header("Ads")]
    public bool adsEnabled = true;
    // Pack UI elements used to display the pack select screen
    [Header("UI Pack Elements")]
    public PackUIController[] packs;
    public GameObject finger;

    // Events that the fill and the hole have to react to
    public delegate void Transition ();
    public static event Transition Out;

    public delegate void DirectionUIManager ();
    public static event DirectionUIManager SetDirectionUI;
    public static event DirectionUIManager ResetDirectionUI;

    public UIManager ui;
    public Transform directionsUI;
    Vector2 fingerPosition = Vector2.zero;
    [HideInInspector]
    private Atom seletedAtom;
    // Variables to determine what happens after continue and skip are pressed
    private bool adHasPlayed = false;
    public int removeAds = 3;
    private bool levelSkipped = false;

    public ObjectiveManager om;
    public SummaryManager sm;

    private static int minSwipes;
    private static int swipesUsed;

    private void OnEnable () {
        Click.GetLevel += GetLevel;
    }
    private void OnDisable () {
        Click.GetLevel -= GetLevel;
    }

    void Awake () {

        ui = GetComponent<UIManager> ();

        if (instance == null) { //Singleton
            instance = this;
        } else if (instance != this) {
            Destroy (gameObject);
        }

        // Runs even on a duplicate that was just scheduled for destruction; Destroy only takes
        // effect at the end of the frame.
        DontDestroyOnLoad (gameObject);

        DOTween.Init (null, null, null);
        DOTween.SetTweensCapacity (2000, 100);
        DOTween.defaultEaseType = Ease.OutBack;
        DOTween.defaultEaseOvershootOrAmplitude = 2;

        // Load pools
        electrons = new List<GameObject> ();
        for (int i = 0; i < electronPoolAmount; i++) {
            GameObject electronInstance = Instantiate<GameObject> (electron);
            electronInstance.SetActive (false);
            electrons.Add (electronInstance);
        }

        atoms = new Dictionary<int, Atom> ();
        for (int i = 0; i < atomPoolAmount; i++) {
            GameObject atomInstance = Instantiate<GameObject> (atomic);
            atomInstance.SetActive (false);
            // Atoms are keyed by instance ID, which is unique per object, so Add never meets a
            // duplicate key.
            atoms.Add (atomInstance.GetInstanceID(), atomInstance.GetComponent<Atom> ());
        }

        recipe = new List<int> ();
        // Initialize variables
        nextAd = playsToNextAd;

        int loadVersion = version;
        // Load game information
        LoadGameData ();
        
        // The version field is read before LoadGameData overwrites it from the save file. Equal
        // versions only copy level files that are missing, keeping saved progress; otherwise
        // everything is rewritten from Resources.
        if (loadVersion == gameData.version) {
            TransferResourcesToPersistentPath (string.Empty, false);
            TransferResourcesToPersistentPath ("P", false);
        } else {
            ResetToPersistentPath ();
            // Restores the build's version after LoadGameData replaced it with the saved one.
            // ResetToPersistentPath has already stamped gamedata with the value held at that
            // moment.
            version = loadVersion;
        }

    }

    private void Start () {
        if (disableAds) {
            adsEnabled = false;
        }
    }

    string Path (string data) {
        return Path (string.Empty, data);
    }

    string Path (string prefix, string data) {
        return Application.persistentDataPath + "/" + prefix + data + ".json";
    }

    /// <summary>
    /// Mode 0 is the free-play file set with no prefix and mode 1 is the puzzle set with "P". Any
    /// other mode yields null, and Path then concatenates it as an empty prefix.
    /// </summary>
    string Prefix (int mode) {
        switch (mode) {
            case 0:
                return string.Empty;
            case 1:
                return "P";
			default:
				return null;
        }
    }

    // Funcion used to get the first non activated electron
    public GameObject GetPooledElectron () {
        // Returns the first inactive electron but does not activate it; the caller must do that,
        // or the same object is handed out again.
        for (int i = 0; i < electrons.Count; i++) {
            if (!electrons[i].activeInHierarchy) {
                return electrons[i];
            }
        }

        // If pool has no more non activated electrons we add another one to the pool (if configured)
        if (willGrow) {
            // Grown electrons are left active, unlike the pooled ones created in Awake.
            GameObject electron = Instantiate<GameObject> (this.electron);
            electrons.Add (electron);
            return electron;
        }

        return null;
    }

    // Function used to get the first non activated atom
    public GameObject GetPooledAtom () {
        // Uses activeSelf here while the electron pool uses activeInHierarchy. A pooled atom whose
        // parent is inactive still counts as in use.
        foreach (Atom atom in atoms.Values) {
            if (!atom.gameObject.activeSelf) {
                return atom.gameObject;
            }
        }

        // If pool has no more non activated atoms we add another one to the pool (if configured)
        if (willGrow) {
            GameObject atom = Instantiate<GameObject> (atomic);
            atoms.Add(atom.GetInstanceID(), atom.GetComponent<Atom>());
            return atom;
        }

        // Null is only returned when willGrow is false and every atom is active. Load dereferences
        // the result without a check.
        return null;
    }

    // Play rewarded ad if adready it has been loaded
    public void ShowRewardedAd () {
        if (Advertisement.IsReady ("rewardedVideo")) {
            var options = new ShowOptions {
                resultCallback = HandleShowResult
            };
            Advertisement.Show ("rewardedVideo", options);
        }
    }

    // Play video ad if it has been loaded
    public void ShowAd () {
        if (Advertisement.IsReady ("video")) {
            var options = new ShowOptions {
                resultCallback = HandleShowResult
            };
            Advertisement.Show ("video", options);
        }
    }

    // Ad is made because of the Unity Ads SDK
    private void HandleShowResult (ShowResult result) {

        switch (result) {
            case ShowResult.Finished:
                Debug.Log ("The ad was successfully shown.");
                break;
            case ShowResult.Skipped:
                Debug.Log ("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError ("The ad failed to be shown.");
                break;
        }

        // Decide what to do after displaying an ad, one for a normal ad 
        // and one for the ad that is played to skip a level

        if (adHasPlayed && !levelSkipped) {
            SaveLevelEnabled ();
            GetNext ();
        }
        if (levelSkipped) {
            levelSkipped = false;
            SaveLevelEnabled ();
            GetNext ();
        }
    }

    // Check if ads is configured to show and on which number of 
    // continues to display one
    public void CheckAd () {

        // nextAd is decremented outside this class; an ad plays once it reaches zero or below and
        // one is ready. With playsToNextAd 5, the sixth continue after a reset shows an ad.
        if (nextAd <= 0 && adsEnabled && Advertisement.IsReady ("video")) {
            nextAd = playsToNextAd;
            // The counter is saved before the ad shows, so quitting mid-ad does not replay it on
            // the next launch.
            SaveGameData ();

            adHasPlayed = true;
            // GetNext is not called here. The ad result callback advances the level instead.
            ShowAd ();
        } else {
            GetNext ();
        }
    }

    // Play skip ad, resets the ad counter so no other ad follows right away
    public void PlayAdToSkip () {
        // Only raises the counter and never lowers it, so no normal ad follows right after a skip.
        if (nextAd < playsToNextAd) {
            nextAd = playsToNextAd;
            SaveGameData ();
        }
        levelSkipped = true;
        ShowRewardedAd ();
    }

    // Function to continue to the next level in the list
    public void GetNext () {
        // The end of the level files counts as finishing the game. This check comes before the
        // pack check, so the last level never opens the pack screen.
        if (!File.Exists (Path (Prefix (mode), NextLevel ().ToString ()))) {
            ui.DisplayFinish ();
            return;
        }

        // Level 32 with pack size 32 ends pack 1, so the pack-select screen opens instead of
        // loading level 33.
        if (Level % packSize == 0) {
            ui.DisplayPackSelect ();
            ui.UnlockPack ();
        } else {
            GetLevel (NextLevel ());
        }
    }

    int NextLevel () {
        return Level + 1;
    }

    public void GetLevel (int level) {

        // Remove the actually displayed level 
        RemoveLevel ();

        // Reloads the save first, so the SaveGameData below writes back current pack and ad values
        // rather than stale fields.
        LoadGameData ();

        Level = level;
        SaveGameData ();

        transitionSound.Play ();
        ui.ResetWinAndLosePanels ();
        LoadLevel (level);

        Trails (false);

        // Do a little animation with all the atoms 
        List<Atom> atomsIn = new List<Atom> ();
        atomsIn.AddRange (atoms.Values);
        float random = 20;

        foreach (Atom item in atomsIn) {
            if (item.gameObject.activeSelf) {
                Vector3 position = item.transform.position;
                // Each atom is scattered up to 20 units on x and y and pushed to a z between 30
                // and 70, then tweened back to its real position at z 0.
                item.transform.position = new Vector3 (item.transform.position.x + UnityEngine.Random.Range (-random, random), item.transform.position.y + UnityEngine.Random.Range (-random, random), 50 + UnityEngine.Random.Range (-random, random));
                item.transform.DOLocalMove (new Vector3 (position.x, position.y, 0), 1.25f).SetEase (Ease.InOutQuart);

                var dispTrails = item.transform.gameObject.GetComponentsInChildren<TrailRenderer> ();
                foreach (TrailRenderer item2 in dispTrails) {
                    item2.DOTime (0.3f, 1.25f).SetDelay (0.75f);
                }
            }
        }

        // Zoom out animation
        particleRoot.DOLocalMoveZ (-12, 1.25f).SetEase (Ease.InOutQuart)
            .OnComplete (ResetCamera);
    }

    void Trails (bool enabled) {
        List<Atom> atomsIn = new List<Atom> ();
        atomsIn.AddRange (atoms.Values);

        if (enabled) {
            SetTrailTime (atomsIn, 0.3f);
        } else {
            SetTrailTime (atomsIn, 0);
        }
    }

    // Show or remove level trails
    void SetTrailTime (List<Atom> atoms, float value) {
        foreach (Atom atom in atoms) {
            if (atom.gameObject.activeSelf) {
                TrailRenderer[] dispTrails = atom.gameObject.GetComponentsInChildren<TrailRenderer> ();
                foreach (TrailRenderer item2 in dispTrails) {
                    item2.time = value;
                }
            }
        }
    }

    // Reset the game state once the load and transition for a level have ended
    void ResetCamera () {
        AskForRating ();
        ui.ChangeState (UIManager.State.InGame);
        if (adHasPlayed) {
            adHasPlayed = false;
            // removeAds starts at 3, so the first ad shown gives 4, which is 1 mod 3, and prompts.
            // Prompts then follow on every third ad: 4, 7, 10.
            removeAds++;
            if (removeAds % 3 == 1) {
                ui.DisplayRemoveAdsAsk ();
            }
        }
        state = State.Idle;

        // The zero-duration tween snaps the particle root back to the origin and undoes the zoom.
        particleRoot.DOMove (new Vector3 (0, 0, 0), 0).SetEase (Ease.InOutCubic);
    }

    // Counter of non deactivated atoms
    int NumberOfAtoms () {
        int counter = 0;
        foreach (Atom atom in atoms.Values) {
            if (!atom.gameObject.activeSelf) {
                continue;
            }
            counter++;
        }
        return counter;
    }

    // Check the game state to know if the are moves left (no error possible considering current game settings).
    bool MovesLeft () {
        // If level al atoms are deactivated return false
        if (NumberOfAtoms () == 0) {
            return false;
        }
        // If there are free electrons return true
        if (NumberOfFreeElectrons () != 0) {
            return true;
        }
        // Check all atoms in every direction, if a raycast in any direction
        // hits a collider returns true
        foreach (Atom atom in atoms.Values) {

            if (!atom.gameObject.activeSelf) {
                continue;
            }
            // A popping atom still changes the board, so the game is not judged stuck yet.
            if (atom.isPopping) {
                return true;
            }
            // Casts in eight directions with no distance limit. Any collider hit means an atom
            // lies in line and a swipe is possible. A hit on the atom's own collider would also
            // count.
            if (Physics2D.Raycast (atom.transform.position, Vector2.up).collider != null) {
                return true;
            }
            if (Physics2D.Raycast (atom.transform.position, Vector2.down).collider != null) {
                return true;
            }
            if (Physics2D.Raycast (atom.transform.position, Vector2.left).collider != null) {
                return true;
            }
            if (Physics2D.Raycast (atom.transform.position, Vector2.right).collider != null) {
                return true;
            }
            if (Physics2D.Raycast (atom.transform.position, new Vector2 (1f, 1f)).collider != null) {
                return true;
            }
            if (Physics2D.Raycast (atom.transform.position, new Vector2 (-1f, 1f)).collider != null) {
                return true;
            }
            if (Physics2D.Raycast (atom.transform.position, new Vector2 (1f, -1f)).collider != null) {
                return true;
            }
            if (Physics2D.Raycast (atom.transform.position, new Vector2 (-1f, -1f)).collider != null) {
                return true;
            }
        }

        return false;

    }

    // Function to check the game regardless of the movement (used after undos, fields are needed to calculate the result in the background, after a little time)
    public void CheckGame () {
        // The delay lets undo and other board changes settle before the result is judged.
        Invoke ("Check", 0.1f);
    }

    // Big function to check the game, differentiates if the mode is puzzle or ploy
    void Check () {
        // Ignores checks that fire after leaving the game screen, for example from a pending
        // Invoke.
        if (ui.state != UIManager.State.InGame) {
            return;
        }

        if (mode == 0) {
            if (!MovesLeft ()) {
                if (NumberOfAtoms () == 0) {
                    // The Win state is only entered when a summary manager is assigned.
                    if (sm != null) {
                        ui.ChangeState (UIManager.State.Win);
                    }
                    return;
                }
                if (NumberOfFreeElectrons () == 0) {
                    ui.ChangeState (UIManager.State.NoMoreMoves);
                    return;
                }
                if (AllZeroAtoms ()) {
                    ui.ChangeState (UIManager.State.NoMoreMoves);
                }
            }
        } else if (mode == 1) {
            // The recipe is compared only when exactly as many atoms remain as it lists. Each atom
            // must match a distinct recipe color, and duplicates are consumed one by one.
            if (NumberOfAtoms () == recipe.Count) {
                // Desglosing recipe to colors.
                List<string> recipeColors = GetColors (recipe);
                // Check until the color doesn't matter and see if every level atom is in the recipe
                List<Atom> levelAtoms = new List<Atom> ();
                foreach (Atom atom in atoms.Values) {
                    if (atom.gameObject.activeSelf) {
                        levelAtoms.Add (atom);
                    }
                }
                for (int i = 0; i < recipe.Count; i++) {
                    // Relies on the equal count above; levelAtoms has exactly recipe.Count
                    // entries, so indexing by i stays in range.
                    string color = GetColor (levelAtoms[i].bits);
                    if (recipeColors.Contains (color)) {
                        recipeColors.Remove (color);
                        continue;
                    }
                    ui.ChangeState (UIManager.State.PuzzleLose);
                    return;
                }

                // Wins.
                foreach (Atom atom in atoms.Values) {
                    if (atom.gameObject.activeSelf) {
                        atom.PuzzlePop ();
                    }
                }
                if (sm != null) {
                    ui.ChangeState (UIManager.State.Win);
                }
            } else {
                if (!MovesLeft ()) {
                    ui.ChangeState (UIManager.State.NoMoreMoves);
                    return;
                }
                if (AllZeroAtoms ()) {
                    ui.ChangeState (UIManager.State.PuzzleLose);
                    return;
                }
            }
        }
    }

    // Check if all atoms are green
    bool AllZeroAtoms () {
        // Checks the pool size, not the active atoms. With every atom inactive this still returns
        // true.
        if (atoms.Count == 0) {
            return false;
        }
        foreach (Atom atom in atoms.Values) {
            if (!atom.gameObject.activeSelf) {
                continue;
            }
            if (atom.bits != 0) {
                return false;
            }
        }

        return true;
    }

    // Return color from number represented in a string
    string GetColor (int bit) {
        // Bits values 0 to 15 are grouped by how many bits are set: 0 set gives p, 1 gives b, 2
        // gives g, 3 gives y, and all 4 give r. For example, 6 has two bits set and gives "g".
        // Anything outside 0 to 15 gives null.
        string color = null;
        switch (bit) {
            case 0:
                color = "p";
                break;
            case 1:
            case 2:
            case 4:
            case 8:
                color = "b";
                break;
            case 3:
            case 5:
            case 6:
            case 9:
            case 10:
            case 12:
                color = "g";
                break;
            case 7:
            case 11:
            case 13:
            case 14:
                color = "y";
                break;
            case 15:
                color = "r";
                break;
        }

        return color;
    }

    // Get colors from a list of numbers
    List<string> GetColors (List<int> bits) {
        List<string> colors = new List<string> ();
        foreach (int bit in bits) {
            colors.Add (GetColor (bit));
        }
        return colors;
    }

    // Function used as a counter for the free active electrons
    public int NumberOfFreeElectrons () {
        int counter = 0;

        foreach (GameObject gameobject in electrons) {
            if (gameobject.activeSelf) {
                counter++;
            }
        }

        return counter;
    }

    // Return the closest atom from touch position
    public Atom ClosestAtom (Vector2 fingerPosition) {

        float grabRange = 150f;
        // Starting at infinity makes the first atom within grabRange always win the first
        // comparison.
        Vector2 currentClosestDistancePosition = Vector2.positiveInfinity;
        Atom selectedAtom = null;

        foreach (Atom atom in atoms.Values) {
            if (!atom.gameObject.activeSelf) {
                continue;
            }

            Vector2 screenPosition = Camera.main.WorldToScreenPoint (atom.gameObject.transform.position);
            float currentClosestDistance = Vector2.Distance (fingerPosition, currentClosestDistancePosition);
            float distance = Vector2.Distance (fingerPosition, screenPosition);

            // Only atoms within 150 screen pixels of the touch can be grabbed. The nearest one
            // among them wins.
            if (distance < currentClosestDistance && distance < grabRange) {
                currentClosestDistancePosition = Camera.main.WorldToScreenPoint (atom.transform.position);
                selectedAtom = atom;
            }

        }
        return selectedAtom;
    }

    void Update () {
        if (ui.state != UIManager.State.InGame && ui.state != UIManager.State.Tutorial && ui.state != UIManager.State.Test) {
            return;
        }
        if (Input.touches.Length > 0) {
            if (Input.touches[0].phase == TouchPhase.Began) {
                fingerPosition = Input.GetTouch (0).position;
                seletedAtom = ClosestAtom (fingerPosition);
                if (seletedAtom == null) {
                    return;
                }
                // The direction UI is placed on the atom, not the finger, in screen space.
                directionsUI.position = Camera.main.WorldToScreenPoint (seletedAtom.transform.position);
                //if end game and atom its movable, is in tutorial ? (we don't want to to all in the tuturial)
                if (ui.state == UIManager.State.InGame && seletedAtom.bits != 0) {
                    SetDirectionUI ();
                }
                //Check if is tutorial
                if (ui.state == UIManager.State.Tutorial && seletedAtom.movable) {
                    SetDirectionUI ();
                }
            }

            if (Input.touches[0].phase == TouchPhase.Ended) {
                // This assumes a subscriber exists; invoking a null event throws.
                ResetDirectionUI ();
                if (seletedAtom != null) {
                    // The swipe is measured from the stored start point to the end point of the
                    // first touch.
                    seletedAtom.ProcessTouch (fingerPosition, Input.GetTouch (0).position);
                    seletedAtom = null;
                }
            }
        }
    }

    // Change the level from Resources origin depending on the version for the actual game
    void TransferResourcesToPersistentPath (string prefix, bool reset) {
        // Level files are numbered from 1 with no gaps. The copy stops at the first missing
        // resource name.
        for (int i = 1; Resources.Load (prefix + (i).ToString ()) != null; i++) {

            string json = Resources.Load<TextAsset> (prefix + (i).ToString ()).text;
            JsonUtility.FromJsonOverwrite (json, levelData);
            if (reset) {
                if (i == 1) {
                    levelData.enabled = true;
                } else {
                    levelData.enabled = false;
                }
                json = JsonUtility.ToJson (levelData);
                File.WriteAllText (Path (prefix, (i).ToString ()), json);
            } else {
                // Level 1 is always enabled so a new player can start. Without a reset, existing
                // files are kept so unlocks are not overwritten.
                if (i == 1) {
                    levelData.enabled = true;
                }
                if (!File.Exists (Path (prefix, (i).ToString ()))) {
                    json = JsonUtility.ToJson (levelData);
                    File.WriteAllText (Path (prefix, (i).ToString ()), json);
                }
            }
        }
    }

    // Reset game function
    public void ResetToPersistentPath () {
        ClearAllData ();
        TransferResourcesToPersistentPath (string.Empty, true);
        TransferResourcesToPersistentPath ("P", true);

        TextAsset newGameFile = Resources.Load<TextAsset> ("gamedata");
        if (newGameFile != null) {
            string json = newGameFile.text; 
            JsonUtility.FromJsonOverwrite (json, gameData);
            gameData.currentLevel = 1;
            gameData.currentPuzzle = 1;
            // Set one below playsToNextAd, so after a reset the first ad comes a continue sooner
            // than usual.
            gameData.nextAd = playsToNextAd - 1;
            gameData.version = version;
            json = JsonUtility.ToJson (gameData);
            File.WriteAllText (Path ("gamedata"), json);
        }
    }

    public void ClearAllData () {
        // Keeps the in-memory ads flag so a purchased ad removal survives reading the save.
        bool adsTemp = adsEnabled;
        LoadGameData ();
        adsEnabled = adsTemp;

        cascadePack = 1;
        puzzlePack = 1;

        level = 1;
        cascadeLevel = 1;
        puzzleLevel = 1;

        cascadePacksUnlocked = 1;
        puzzlePacksUnlocked = 1;

        levelData.elements.Clear ();
        levelData.recipe.Clear ();

        recipe.Clear ();

        SaveGameData ();
    }

    // What to do in goodbye hole to save level and enable the next
    public void SaveLevelEnabled () {

        // Uses the current level for the current mode's prefix. The file must exist, or
        // ReadAllText throws.
        string path = Path (Prefix (mode), level.ToString ());
        string json = File.ReadAllText (path);
        JsonUtility.FromJsonOverwrite (json, levelData);

        SaveGameData ();

        //Only record the swipes if the level had any
        if (swipesUsed != 0 && (swipesUsed < levelData.leastswipes || levelData.leastswipes == 0)) {
            levelData.leastswipes = swipesUsed;
        }

        json = JsonUtility.ToJson (levelData);
        File.WriteAllText (path, json);

        // Unlocks the next level only if its file exists; the last level has no successor.
        path = Path (Prefix (mode), NextLevel ().ToString ());
        if (File.Exists (path)) {
            json = File.ReadAllText (path);
            JsonUtility.FromJsonOverwrite (json, levelData);
            levelData.enabled = true;
            json = JsonUtility.ToJson (levelData);
            File.WriteAllText (path, json);
        }
    }

    // Save level data with the actual game data given in the Level Editor
    public void SaveLevel () {
        SaveLevel (null);
    }

    // Save level data with the actual game data given in the Level Editor
    public void SaveLevel (string name) {
        int level = 1;
        levelData = new LevelData ();
        foreach (Atom atom in atoms.Values) {
            if (atom.gameObject.activeSelf) {
                Element element = new Element ();
                element.positionX = atom.transform.position.x;
                element.positionY = atom.transform.position.y;

                element.type = "Atom";
                element.state = atom.bits;
                levelData.elements.Add (element);
            }

        }

        // This clears the in-game recipe, not levelData.recipe. The recipe is then rebuilt from
        // the editor tallies, only in puzzle mode.
        recipe.Clear ();
        EditorManager em = GetComponent<EditorManager> ();
        Tally[] tallies = em.tallyPanel.GetComponentsInChildren<Tally> ();
        if (mode == 1) {
            foreach (Tally tally in tallies) {
                for (int i = 0; i < tally.qty; i++) {
                    levelData.recipe.Add (tally.type);
                }
            }
        }

        string json = JsonUtility.ToJson (levelData);
        string path;
        if (name == null) {
            // With no name given, the level is written to the first unused number from 1, so no
            // existing level is overwritten.
            path = GetNextLevelPath (level);
        } else {
            path = Path (Prefix (mode), name);
        }
        File.WriteAllText (path, json);
    }

    string GetNextLevelPath (int level) {
        while (File.Exists (Path (Prefix (mode), level.ToString ()))) {
            level++;
        }
        return Path (Prefix (mode), level.ToString ());
    }

    // Load level comes by passing the name of the level
    public void LoadLevel (string name) {
        LoadLevel (name, false);
    }

    public void LoadLevel (string name, bool fromStreaming) {

        // The tutorial loads unprefixed names even in puzzle mode.
        if (mode == 1 && ui.state != UIManager.State.Tutorial) {
            name = "P" + name;
        }

        string json;
        if (fromStreaming) {
            json = Resources.Load<TextAsset> (name).text;
        } else {
            // A missing file leaves the current board untouched with no error.
            if (!File.Exists (Path (name))) {
                return;
            }
            string path = Path (name);
            json = File.ReadAllText (path);
        }

        Load (json);
    }

    public void LoadLevel (int level) {
        Level = level;
        SaveGameData ();

        // Throws if the level file is missing; callers check this through GetNext.
        string json = File.ReadAllText (Path (Prefix (mode), level.ToString ()));
        Load (json);
    }

    public void LoadLevel () {
        ui.ChangeState (UIManager.State.InGame);
        LoadLevel (Level);
    }

    // Get from every X levels
    void AskForRating () {
        switch (Level) {
            case 19:
            case 33:
            case 65:
            case 96:
                // The box shows once on reaching a milestone level. The flag clears on any other
                // level, so replaying a milestone after another level shows it again.
                if (!ratingShown) {
                    PaperPlaneTools.RateBox.Instance.Show ();
                }
                ratingShown = true;
                break;
            default:
                ratingShown = false;
                break;
        }
    }

    private bool ratingShown = false;

    public void SetFinger (bool enabled) {
        finger.SetActive (enabled);
    }

    // Load json to build level
    void Load (string json) {
        // Analytics fire on every tenth level, each time it loads, including restarts.
        if(Level % 10 == 0) {
            instance.GetComponent<AnalyticsManager>().OnLevelProgression();
        }
        if (Level == 1 && ui.state == UIManager.State.InGame) {
            SetFinger (true);
        }
        if (ui.state != UIManager.State.Tutorial) {
            switch (mode) {
                case 0:
                    cascadeLevel = Level;
                    break;
                case 1:
                    puzzleLevel = Level;
                    break;
            }
        }
        // FromJsonOverwrite keeps fields absent from the JSON at their previous values in
        // levelData.
        JsonUtility.FromJsonOverwrite (json, levelData);
        //Create needed objects
        foreach (Element element in levelData.elements) {
            if (element.type == "Atom") {
                GameObject atomInstance = GetPooledAtom ();
                // The atom is reset before being positioned and activated so no state from its
                // last use carries over.
                atomInstance.GetComponent<Atom> ().ResetAtom ();
                atomInstance.transform.position = new Vector2 (element.positionX, element.positionY);
                atomInstance.transform.rotation = Quaternion.identity;
                atomInstance.SetActive (true);
                atomInstance.GetComponent<Atom> ().bits = element.state;
                atomInstance.GetComponent<Atom> ().movable = element.movable;
                atomInstance.GetComponent<Atom> ().SetElectrons (false);
            }
        }

        minSwipes = levelData.minSwipes;
        
        //Puzzle mode, Phase II data driven recipe added
        recipe.Clear ();
        if (mode == 1) {
            foreach (int atom in levelData.recipe) {
                recipe.Add (atom);
            }
        }

        om.SetObjective ();
        SaveGameData ();
        ResetStats ();

        if (state != State.Tutorial) {
            state = State.Idle;
        }
    }

    public void LoadGameData () {
        string path = Path ("gamedata");
        if (File.Exists (path)) {
            //Load and desplay next level.
            string json = File.ReadAllText (Path ("gamedata"));
            JsonUtility.FromJsonOverwrite (json, gameData);
            nextAd = gameData.nextAd;
            adsEnabled = gameData.adsEnabled;

            cascadePack = gameData.cascadePack;
            cascadePacksUnlocked = gameData.cascadePacksUnlocked;
            puzzlePack = gameData.puzzlePack;
            puzzlePacksUnlocked = gameData.puzzlePacksUnlocked;
            // Mode and progress are restored from disk. Without a save file, play starts in puzzle
            // mode at level 1.
            mode = gameData.mode;
            version = gameData.version;

            cascadeLevel = gameData.currentLevel;
            puzzleLevel = gameData.currentPuzzle;
        } else {
            mode = 1;
            cascadeLevel = 1;
            puzzleLevel = 1;
        }
    }

    // Transfer GameData object to JSON for file saving
    public void SaveGameData () {
        // A new GameData replaces the loaded one, so any field not copied here is written as its
        // default.
        gameData = new GameData ();
        gameData.currentLevel = cascadeLevel;
        gameData.currentPuzzle = puzzleLevel;
        gameData.nextAd = nextAd;
        gameData.adsEnabled = adsEnabled;
        gameData.cascadePack = cascadePack;
        gameData.puzzlePack = puzzlePack;
        gameData.cascadePacksUnlocked = cascadePacksUnlocked;
        gameData.puzzlePacksUnlocked = puzzlePacksUnlocked;
        gameData.mode = mode;
        gameData.version = version;
        string json = JsonUtility.ToJson (gameData);
        File.WriteAllText (Path ("gamedata"), json);
    }

    // Reset current game state
    public void ResetLevel () {
        RemoveLevel ();
        ResetStats ();
        // Uses the static level field, the same value as Level.
        LoadLevel (level);
        SaveGameData ();
    }

    // Deactivate all gameobjects
    public void RemoveLevel () {
        ui.ResetWinAndLosePanels ();
        om.Stop ();
        foreach (GameObject electron in electrons) {
            electron.SetActive (false);
        }

        foreach (Atom atom in atoms.Values) {
            if (atom.gameObject.activeSelf) {
                atom.ResetAtom ();
            }
        }
    }

    // Reset game stat for new level
    public void ResetStats () {
        swipesUsed = 0;
        levelText.text = "Level " + level.ToString ();
    }

    // Fire event so hole and fill can react
    public void IngameUIOut () {
        // This throws if nothing has subscribed to Out.
        Out ();
    }

}
