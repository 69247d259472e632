// The host's part of the engine's player: builds the game's scene in code (the scene file is not in
// the repository), with the inspector values and button wiring of ../shared/scene.md. Art is a
// blank placeholder: inspector references left unassigned get a blank object of the field's type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Scene builds the game's objects and keeps references to the components Host drives and prints.
/// Build wires them, and FillBlanks then fills whatever stayed unassigned.
/// </summary>
public class Scene
{
    public GameController gc;
    public UIManager ui;
    public HintManager hints;
    public DirectionUIManager directions;
    public SummaryManager summary;
    public ObjectiveManager objective;
    public EditorManager editor;
    public TutorialManager tutorial;
    public SoundController sound;
    public GetLevels getLevels;
    public GameObject tutorialDirection;
    public Flick flick;
    /// <summary>What `show` lists as panels.</summary>
    public List<GameObject> panels = new List<GameObject>();
    /// <summary>The argument a tap passes to a button that takes one (Email).</summary>
    public string tapArgument = "";

    /// <summary>
    /// placeholders is an inactive root that parents every blank GameObject, so none of them runs
    /// or counts as on screen.
    /// </summary>
    GameObject placeholders;
    /// <summary>
    /// Build collects these objects and hands them to Engine.MakePrefab. FillBlanks scans their
    /// components explicitly.
    /// </summary>
    List<GameObject> prefabs = new List<GameObject>();

    /// <summary>
    /// Index k pairs with k set bits. Host maps objective slot colours back to names through this
    /// array on the atom prefab.
    /// </summary>
    static readonly Color[] orbitalColors = {
        new Color(.64f, .45f, .96f, 1), new Color(.43f, .76f, 1, 1), new Color(.59f, .96f, .41f, 1),
        new Color(.89f, .94f, .41f, 1), new Color(.96f, .41f, .41f, 1) };

    /// <summary>Empties the engine, points the save folder at dataPath and loads the scene.</summary>
    public static Scene Load(string dataPath)
    {
        // Reset comes first so the save folder is set before any component is created.
        Engine.Reset(dataPath);
        Physics2D.queriesStartInColliders = false;   // the game's project setting
        var scene = new Scene();
        Engine.Load(scene.Build);
        return scene;
    }

    /// <summary>
    /// A null parent makes a root object. A scale of 0.001 is how hidden panels start, since
    /// OnScreen treats anything under 0.5 as hidden.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float scale = 1)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localScale = Vector3.one * scale;
        return go;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    static Text Label(Transform parent, string name, string text)
    {
        Text t = Add<Text>(Obj(name, parent));
        t.text = text;
        return t;
    }

    /// <summary>
    /// Every button gets an Image and a child Text named "&lt;name&gt; label" that shows the name.
    /// Listeners run in argument order, so Store removes the level before showing the store.
    /// </summary>
    static Button Btn(Transform parent, string name, params Action[] onClick)
    {
        GameObject go = Obj(name, parent);
        Button b = Add<Button>(go);
        Add<Image>(go);
        Label(go.transform, name + " label", name);
        // Each Action is wrapped in a lambda so AddListener receives a UnityAction.
        foreach (Action a in onClick) b.onClick.AddListener(() => a());
        return b;
    }

    GameObject Panel(string name, Transform parent, bool shown = false)
    {
        // Only the main menu is built shown. Every other panel starts at scale 0.001 and is listed
        // in panels for show.
        GameObject go = Obj(name, parent, shown ? 1 : 0.001f);
        Add<Transition>(go);
        panels.Add(go);
        return go;
    }

    GameObject Prefab(string name, string tag)
    {
        GameObject go = Obj(name);
        go.tag = tag;
        prefabs.Add(go);
        return go;
    }

    GameObject BlankFX(string name)
    {
        GameObject go = Prefab(name, "Untagged");
        Add<ParticleSystem>(go);
        return go;
    }

    void Build()
    {
        // Deactivated first so every blank parented under it stays inactive.
        placeholders = Obj("Placeholders");
        placeholders.SetActive(false);

        // Camera
        GameObject rig = Obj("Camera Rig");
        GameObject camera = Obj("Main Camera", rig.transform);
        camera.tag = "MainCamera";
        // The camera sits at z -10, looking at the z=0 plane where atoms and the flick live.
        camera.transform.localPosition = new Vector3(0, 0, -10);
        Add<Camera>(camera);
        Add<AudioFadeIn>(camera);

        // Prefabs
        GameObject atomPrefab = Prefab("Atom", "Atom");
        Atom atom = Add<Atom>(atomPrefab);
        Add<CircleCollider2D>(atomPrefab).radius = 0.81f;
        Add<SpriteRenderer>(atomPrefab);
        atom.orbitalColors = orbitalColors;
        // Eight orbitals start at 45° steps: 0, 45, … 315.
        atom.electrons = Enumerable.Range(0, 8).Select(i =>
        {
            GameObject e = Obj("Orbital " + i, atomPrefab.transform);
            Add<SpriteRenderer>(e);
            Add<TrailRenderer>(e);
            Add<ElectronMotion>(e).startRotation = i * 45;
            return e;
        }).ToArray();
        atom.subFX = Enumerable.Range(0, 4).Select(i =>
        {
            GameObject fx = Obj("SubFX " + i, atomPrefab.transform);
            Add<ShapeFX.ShFX_Variants>(fx);
            return fx;
        }).ToArray();
        atom.explosionFX = BlankFX("Explosion FX");
        atom.purplePopFX = BlankFX("Purple pop FX");
        atom.bluePopFX = BlankFX("Blue pop FX");
        atom.greenPopFX = BlankFX("Green pop FX");
        atom.yellowPopFX = BlankFX("Yellow pop FX");
        atom.redPopFX = BlankFX("Red pop FX");

        GameObject electronPrefab = Prefab("Electron", "Electron");
        Add<Electron>(electronPrefab);
        Add<CircleCollider2D>(electronPrefab).radius = 0.2f;
        Add<SpriteRenderer>(electronPrefab);
        Add<TrailRenderer>(electronPrefab);
        Add<AudioSource>(electronPrefab);
        Add<ElectronAudioController>(electronPrefab);
        Add<TrailAbbributes>(electronPrefab);

        // Game
        GameObject game = Obj("Game");
        // All managers share the single "Game" object, so they can reach each other there.
        gc = Add<GameController>(game);
        ui = Add<UIManager>(game);
        editor = Add<EditorManager>(game);
        AnalyticsManager analytics = Add<AnalyticsManager>(game);
        tutorial = Add<TutorialManager>(game);
        IAPManager iap = Add<IAPManager>(game);
        PurchaseManager purchase = Add<PurchaseManager>(game);
        Email email = Add<Email>(game);
        sound = Add<SoundController>(game);
        gc.version = 1;
        gc.electronPoolAmount = 20;
        gc.atomPoolAmount = 35;
        gc.willGrow = true;
        gc.atomic = atomPrefab;
        gc.electron = electronPrefab;
        gc.particleRoot = rig.transform;
        gc.transitionSound = Add<AudioSource>(game);
        // The names make show print "icon Sound on" or "icon Sound off".
        sound.masterMixer = new AudioMixer { name = "Master" };
        sound.soundOn = new Sprite { name = "Sound on" };
        sound.soundOff = new Sprite { name = "Sound off" };

        GameObject canvas = Obj("Canvas");
        Add<Canvas>(canvas);
        Transform c = canvas.transform;

        // Direction arrows
        GameObject dirs = Obj("Directions", c);
        directions = Add<DirectionUIManager>(dirs);
        // All eight arrows start disabled. Host lists only enabled ones.
        Image Arrow(string n) { Image i = Add<Image>(Obj("Arrow " + n, dirs.transform)); i.enabled = false; return i; }
        directions.up = Arrow("up"); directions.down = Arrow("down"); directions.left = Arrow("left"); directions.right = Arrow("right");
        directions.ul = Arrow("up-left"); directions.ur = Arrow("up-right"); directions.ll = Arrow("down-left"); directions.lr = Arrow("down-right");
        gc.directionsUI = dirs.transform;

        // Level bar
        GameObject levelBar = Obj("Level Bar", c);
        Transition barTransition = Add<Transition>(levelBar);
        barTransition.pop = false;
        barTransition.notIn = false;
        barTransition.inPosition = new Vector2(0, 0);
        barTransition.outPosition = new Vector2(0, 200);
        // The bar starts at its out position, (0,200).
        levelBar.transform.anchoredPosition = barTransition.outPosition;
        gc.levelText = Label(levelBar.transform, "Level text", "");

        // UI finger of level 1, under the Canvas centre so its anchored position counts from there
        GameObject fingerRoot = Obj("Finger Root", c);
        fingerRoot.transform.anchoredPosition = new Vector2(540, 960);
        GameObject finger = Obj("Finger", fingerRoot.transform);
        Add<Image>(finger);
        Add<FingerMotion>(finger).worldPosition = new Vector3(-2, -2, 0);
        // The finger is inactive, so show omits it until it is activated.
        finger.SetActive(false);
        gc.finger = finger;

        BuildHud(c, analytics);

        // Objective display, outside the HUD: the Goal tutorial shows it after hiding the in-game UI
        GameObject goal = Obj("Objective", c);
        goal.transform.anchoredPosition = new Vector2(14, 8);
        objective = Add<ObjectiveManager>(goal);
        // Five slots named Slot 1 to Slot 5, all inactive. show lists only the active ones.
        objective.slots = Enumerable.Range(1, 5).Select(i => Add<Image>(Obj("Slot " + i, goal.transform))).ToArray();
        foreach (Image slot in objective.slots) slot.gameObject.SetActive(false);
        objective.objectiveText = Label(goal.transform, "Objective text", "");

        BuildMenus(c, analytics, email, iap, purchase);
        BuildTutorial(c, analytics);

        // These run after BuildMenus because summary is created there. Assigning them earlier
        // would store null.
        ui.om = gc.om = tutorial.om = objective;
        ui.sm = gc.sm = summary;

        // Prefabs are made only after everything is built. FillBlanks runs last, so it also sees
        // blanks inside prefabs.
        foreach (GameObject p in prefabs) Engine.MakePrefab(p);
        FillBlanks();
    }

    void BuildHud(Transform c, AnalyticsManager analytics)
    {
        // The HUD is added to panels directly rather than through Panel, because its Transition
        // also needs notIn set to false.
        GameObject hud = Obj("HUD", c, 0.001f);
        Add<Transition>(hud).notIn = false;
        panels.Add(hud);
        Transform h = hud.transform;

        GameObject hintObj = Obj("Hint Manager", h);
        hints = Add<HintManager>(hintObj);
        hints.directions = Obj("Direction hints", h).transform;
        hints.hints = Obj("Hints panel", h).transform;
        hints.directions.localScale = hints.hints.localScale = hints.outScale;
        // Each hint starts inactive and is listed in panels, so show names only the hints
        // currently shown.
        GameObject Hint(Transform parent, string n) { GameObject g = Obj(n, parent); g.SetActive(false); panels.Add(g); return g; }
        Transform hp = hints.hints, dp = hints.directions;
        hints.puzzleHint1 = Hint(hp, "Puzzle hint 1"); hints.puzzleHint2 = Hint(hp, "Puzzle hint 2"); hints.puzzleHint3 = Hint(hp, "Puzzle hint 3");
        hints.puzzleDirections1 = Hint(dp, "Puzzle directions 1"); hints.puzzleDirections2 = Hint(dp, "Puzzle directions 2");
        hints.puzzleDirections3 = Hint(dp, "Puzzle directions 3"); hints.puzzleDirections4 = Hint(dp, "Puzzle directions 4");
        hints.puzzleDirections5 = Hint(dp, "Puzzle directions 5"); hints.puzzleDirections6 = Hint(dp, "Puzzle directions 6");
        hints.puzzleDirections7 = Hint(dp, "Puzzle directions 7"); hints.puzzleDirections8 = Hint(dp, "Puzzle directions 8");
        hints.puzzleUnlockedCascadeMode = Hint(hp, "Cascade unlocked"); hints.puzzleRemindAboutCascadeMode = Hint(hp, "Cascade reminder");
        hints.cascadeHint1 = Hint(hp, "Cascade hint 1"); hints.cascadeHint2 = Hint(hp, "Cascade hint 2");
        hints.cascadeDirections1 = Hint(dp, "Cascade directions 1"); hints.cascadeDirections2 = Hint(dp, "Cascade directions 2");

        GameObject order = Obj("Atom order", h);
        // -80 is the resting position that Host's "atom order panel in" check compares against.
        order.transform.anchoredPosition = new Vector2(135, -80);
        hints.atomOrderRT = order.transform;
        hints.two = Add<AtomOrderState>(Obj("Order two", order.transform));
        hints.four = Add<AtomOrderState>(Obj("Order four", order.transform));
        hints.six = Add<AtomOrderState>(Obj("Order six", order.transform));

        ui.ingameRetryButton = Btn(h, "Retry", analytics.OnLevelRetry, gc.ResetLevel);
        ui.ingameStoreButton = Btn(h, "Store", gc.RemoveLevel, analytics.OnStoreClicked, ui.DisplayStore);
        // getLevels is assigned later, in BuildMenus. The lambda reads it at click time, so it is
        // set by then.
        ui.ingameLevelSelectButton = Btn(h, "Levels", gc.RemoveLevel, () => getLevels.GetData(), ui.DisplayLevelSelect);
        ui.ingameBackButton = Btn(h, "Back", gc.RemoveLevel, ui.DisplayMainMenu);
        ui.ingameSkipButton = Btn(h, "Skip", gc.RemoveLevel, ui.DisplaySkipLevel);
        Add<Bounce>(ui.ingameSkipButton.gameObject);
        ui.ingameHintsButton = Btn(h, "Hints", hints.AtomOrderTransition);
        hints.atomOrderButton = ui.ingameHintsButton.gameObject;
    }

    void BuildMenus(Transform c, AnalyticsManager analytics, Email email, IAPManager iap, PurchaseManager purchase)
    {
        // Main menu
        ui.menuPanel = Panel("Main menu", c, true);
        Transform m = ui.menuPanel.transform;
        SelectMode select = Add<SelectMode>(ui.menuPanel);
        select.outline = Obj("Mode outline", m).transform;
        select.click = Add<AudioSource>(ui.menuPanel);
        select.positionLeft = new Vector2(-200, 0);
        select.positionRight = new Vector2(200, 0);
        Btn(m, "Play", gc.LoadLevel);
        Btn(m, "Levels", ui.DisplayPackSelect);
        // Mode 1 is puzzle and 0 is cascade, matching how show names GameController.Mode.
        Btn(m, "Puzzle", () => select.SetMode(1));
        Btn(m, "Cascade", () => select.SetMode(0));
        Btn(m, "Tutorial", ui.DisplayTutorials);
        Btn(m, "Store", analytics.OnStoreClicked, ui.DisplayStore);
        Btn(m, "Settings", ui.DisplaySettings);
        Btn(m, "Editor", analytics.OnLevelEditorClicked, ui.DisplayEditorSoon);

        // Win and lose
        ui.winPanel = Panel("Win", c);
        summary = Add<SummaryManager>(ui.winPanel);
        Transform w = ui.winPanel.transform;
        summary.levelText = Label(w, "Summary level", "");
        summary.swipesText = Label(w, "Summary swipes", "");
        summary.star1 = Add<Image>(Obj("Star 1", w)); summary.star2 = Add<Image>(Obj("Star 2", w)); summary.star3 = Add<Image>(Obj("Star 3", w));
        // The off colour's alpha of 0.3 prints as '.' in show, and the on colour's alpha of 1
        // prints as '*'.
        summary.starOffColor = new Color(1, 1, 1, 0.3f);
        summary.starOnColor = new Color(1, 0.89f, 0, 1);
        Btn(w, "Next", gc.CheckAd);
        Btn(w, "Replay", gc.ResetLevel, ui.DisplayIngameUI);
        Btn(w, "Menu", gc.RemoveLevel, ui.DisplayMainMenu);
        // Both lose panels are built the same way: a retry that returns to the game, and a
        // bouncing skip button.
        GameObject Lose(string name)
        {
            GameObject p = Panel(name, c);
            Add<AudioSource>(p);
            Btn(p.transform, "Try again", analytics.OnLevelRetry, gc.ResetLevel, ui.DisplayIngameUI);
            Add<Bounce>(Btn(p.transform, "Skip level", gc.RemoveLevel, ui.DisplaySkipLevel).gameObject);
            return p;
        }
        ui.cascadeLosePanel = Lose("No more moves");
        ui.puzzleLosePanel = Lose("Puzzle lost");
        ui.skipLevelPanel = Panel("Skip level", c);
        Btn(ui.skipLevelPanel.transform, "Watch ad", gc.PlayAdToSkip);
        Btn(ui.skipLevelPanel.transform, "Cancel", ui.CancelSkipLevel);
        ui.zeroAtomPanel = Panel("Zero atom", c);
        Add<AudioSource>(ui.zeroAtomPanel);
        Btn(ui.zeroAtomPanel.transform, "OK", ui.DisplayIngameUI);
        ui.removeAdsAskPanel = Panel("Remove ads?", c);
        Btn(ui.removeAdsAskPanel.transform, "Yes", gc.RemoveLevel, ui.DisplayStore);
        Btn(ui.removeAdsAskPanel.transform, "No", ui.DisplayIngameUI);

        // Packs and levels
        ui.levelPackPanel = Panel("Packs", c);
        ui.levelSelectPanel = Panel("Level select", c);
        getLevels = Add<GetLevels>(ui.levelSelectPanel);
        gc.packs = Enumerable.Range(1, 3).Select(n =>
        {
            int pack = n;
            // Each pack button loads its own pack's levels, then shows level select.
            Button b = Btn(ui.levelPackPanel.transform, "Pack " + n, () => getLevels.GetData(pack), ui.DisplayLevelSelect);
            PackUIController p = Add<PackUIController>(b.gameObject);
            p.starImage = Add<Image>(Obj("Pack " + n + " star", b.transform));
            p.puzzleImage = Add<Image>(Obj("Pack " + n + " puzzle", b.transform));
            p.lockImage = Add<Image>(Obj("Pack " + n + " lock", b.transform));
            p.levelDescription = Label(b.transform, "Pack " + n + " levels", "");
            p.starQuantity = Label(b.transform, "Pack " + n + " stars", "");
            return p;
        }).ToArray();
        Btn(ui.levelPackPanel.transform, "Back", ui.CancelLevelSelect);
        // One button per level, GameController.packSize of them. Their star colours are copied
        // from summary, which must already exist here.
        getLevels.go = Enumerable.Range(1, GameController.packSize).Select(n =>
        {
            GameObject b = Obj("Level " + n, ui.levelSelectPanel.transform);
            Add<Button>(b);
            Add<Image>(b);
            Add<AudioSource>(b);
            Click click = Add<Click>(b);
            click.levelText = Label(b.transform, "Level " + n + " label", "");
            click.star1 = Add<Image>(Obj("Level " + n + " star 1", b.transform));
            click.star2 = Add<Image>(Obj("Level " + n + " star 2", b.transform));
            click.star3 = Add<Image>(Obj("Level " + n + " star 3", b.transform));
            click.starOffColor = summary.starOffColor;
            click.starOnColor = summary.starOnColor;
            return b;
        }).ToArray();
        Btn(ui.levelSelectPanel.transform, "Back", ui.DisplayPackSelect);

        // Store
        ui.storePanel = Panel("Store", c);
        purchase.spinner = Obj("Spinner", ui.storePanel.transform);
        purchase.spinner.SetActive(false);
        Button buy = Btn(ui.storePanel.transform, "Buy", () => purchase.spinner.SetActive(true), analytics.OnBuyNowClicked);
        IAPButton iapButton = Add<IAPButton>(buy.gameObject);
        iapButton.productId = "noAds";
        // A completed purchase calls Fulfill. A failure calls Failed and ignores the product and
        // reason.
        iapButton.onPurchaseComplete.AddListener(purchase.Fulfill);
        iapButton.onPurchaseFailed.AddListener((product, reason) => purchase.Failed());
        Btn(ui.storePanel.transform, "Restore", analytics.OnRestoreClicked, purchase.RestoreTransactions);
        Btn(ui.storePanel.transform, "Back", ui.CancelLevelSelect);
        ui.thanksPanel = Panel("Thank you", c);
        Btn(ui.thanksPanel.transform, "OK", ui.DisplayMainMenu);
        ui.failedPanel = Panel("Purchase failed", c);
        Btn(ui.failedPanel.transform, "OK", ui.DisplayStore);

        // Settings
        ui.optionsPanel = Panel("Settings", c);
        Transform s = ui.optionsPanel.transform;
        Button soundButton = Btn(s, "Sound", sound.ToggleSound);
        sound.soundIcon = soundButton.GetComponent<Image>();
        Btn(s, "Credits", ui.DisplayCredits);
        Btn(s, "Reset", ui.DisplayConfirmation);
        Btn(s, "Rate", analytics.OnRatingsClicked);
        Btn(s, "Remove ads", iap.BuyNoAds);
        Btn(s, "Restore purchases", iap.RestorePurchases);
        Btn(s, "Back", ui.DisplayMainMenu);
        ui.creditsPanel = Panel("Credits", c);
        Btn(ui.creditsPanel.transform, "Back", ui.DisplaySettings);
        ui.confirmPanel = Panel("Confirm reset", c);
        Btn(ui.confirmPanel.transform, "Yes", analytics.OnGameDataReset, gc.ResetToPersistentPath, ui.DisplayMainMenu);
        Btn(ui.confirmPanel.transform, "No", ui.DisplaySettings);
        ui.finishPanel = Panel("Finish", c);
        Label(ui.finishPanel.transform, "Finish title", "Well played!");
        Label(ui.finishPanel.transform, "Finish text", "");
        Btn(ui.finishPanel.transform, "Menu", gc.RemoveLevel, ui.DisplayMainMenu);

        // Editor
        ui.editorSoonPanel = Panel("Editor soon", c);
        Btn(ui.editorSoonPanel.transform, "Open editor", editor.RunEditor, ui.DisplayEditor);
        Btn(ui.editorSoonPanel.transform, "Back", ui.DisplayMainMenu);
        // The editor panel is stored in both ui.editorPanel and editor.editorUI.
        ui.editorPanel = editor.editorUI = Panel("Editor", c);
        Transform e = ui.editorPanel.transform;
        editor.modeText = Label(e, "Editor mode", "");
        editor.atomButtonsPanel = Obj("Cells", e);
        var cells = new List<Button>();
        // x runs from -4 to 4 and y from -6 to 6 in steps of 2, making 5×7 = 35 cells named like
        // "Cell -4,-6". Each cell follows its world point through WorldToScreen.
        for (int y = -6; y <= 6; y += 2)
            for (int x = -4; x <= 4; x += 2)
            {
                Button cell = Btn(editor.atomButtonsPanel.transform, "Cell " + x + "," + y, ui.DisplayPicker);
                Add<WorldToScreen>(cell.gameObject).worldPosition = new Vector2(x, y);
                cells.Add(cell);
            }
        editor.buttons = cells.ToArray();
        // Declared before the button so the lambda captures the variable. It is set once the
        // button's label exists and is read at click time.
        Text testLabel = null;
        Button test = Btn(e, "Test", () => editor.TestLevelToggle(testLabel));
        testLabel = test.GetComponentsInChildren<Text>()[0];
        editor.editorButtons = Obj("Editor buttons", e);
        Transform eb = editor.editorButtons.transform;
        Btn(eb, "Save", gc.SaveLevel);
        // tapArgument is read at click time, after Host has set it from the tap line.
        Btn(eb, "Email", () => email.Send(tapArgument));
        Btn(eb, "Colliders", editor.ReEnableColliders);
        Btn(eb, "Leave", editor.LeaveEditor);
        editor.tallyPanel = Obj("Tallies", eb);
        string[] colours = { "purple", "blue", "green", "yellow", "red" };
        // The types 0, 1, 3, 7 and 15 have zero to four set bits, in the same order as the colour
        // names. For example, yellow is 7, three bits.
        int[] types = { 0, 1, 3, 7, 15 };
        for (int i = 0; i < colours.Length; i++)
        {
            Text count = Label(editor.tallyPanel.transform, "Tally " + colours[i], "0");
            Tally tally = Add<Tally>(count.gameObject);
            tally.type = types[i];
            // tally is declared inside the loop, so each button pair adjusts its own Tally.
            Btn(editor.tallyPanel.transform, "+ " + colours[i], () => tally.Add(1));
            Btn(editor.tallyPanel.transform, "- " + colours[i], () => tally.Subtract(1));
        }
        ui.pickerPanel = Panel("Picker", c);
        PopUpController popUp = Add<PopUpController>(ui.pickerPanel);
        for (int n = 0; n < 16; n++)
        {
            // A for loop has one shared variable. Without this copy, every picker button would
            // pass 16.
            int bits = n;
            Btn(ui.pickerPanel.transform, "Atom " + n, () => popUp.SetPopup(bits));
        }
        Btn(ui.pickerPanel.transform, "Remove", () => popUp.SetPopup(-1));
    }

    void BuildTutorial(Transform c, AnalyticsManager analytics)
    {
        ui.tutorialPanel = Panel("Tutorials", c);
        // The three tutorials run with indices 0, 4 and 5. Restart always returns to 0.
        Btn(ui.tutorialPanel.transform, "Basics", () => tutorial.RunTutorial(0));
        Btn(ui.tutorialPanel.transform, "Goal", () => tutorial.RunTutorial(4));
        Btn(ui.tutorialPanel.transform, "Cascade tutorial", () => tutorial.RunTutorial(5));

        GameObject flickObj = Obj("Flick");
        Add<SpriteRenderer>(flickObj).enabled = false;
        flick = Add<Flick>(flickObj);
        // The flick lives in world space at (-3.65, -2), outside the Canvas.
        flickObj.transform.position = new Vector3(-3.65f, -2, 0);
        tutorial.finger = flickObj;

        var closing = Add<Flow>(Obj("Tutorial close", c));
        Canvas Page(string name)
        {
            GameObject go = Obj(name);
            Canvas canvas = Add<Canvas>(go);
            // Each page has its own disabled Canvas, which OnScreen reads as hidden until the page
            // is enabled.
            canvas.enabled = false;
            Add<Flow>(go);
            panels.Add(go);
            Btn(go.transform, "Show me", flick.EnableFinger, flick.ShowFinger);
            // Done finishes the tutorial, restores the original mode, removes the level, runs the
            // closing Flow and returns to the main menu, in that order.
            Btn(go.transform, "Done", analytics.OnTutorialComplete, tutorial.RestoreOriginalMode, gc.RemoveLevel, closing.Next, ui.DisplayMainMenu);
            Btn(go.transform, "Restart", analytics.OnTutorialRestarted, () => tutorial.RunTutorial(0));
            return canvas;
        }
        tutorial.tutorialBasicsCanvas = Page("Tutorial basics");
        tutorial.tutorialPuzzleCanvas = Page("Tutorial goal");
        tutorial.tutorialCascadeCanvas = Page("Tutorial cascade");
        for (int n = 1; n <= 3; n++)
        {
            // Copied so each Tutorial button keeps its own page number rather than the loop's
            // final value.
            int page = n;
            Btn(tutorial.tutorialBasicsCanvas.transform, "Tutorial " + n, () => tutorial.RunTutorial(page));
        }
        Canvas[] pages = { tutorial.tutorialBasicsCanvas, tutorial.tutorialPuzzleCanvas, tutorial.tutorialCascadeCanvas };

        tutorialDirection = Obj("Tutorial direction", c);
        tutorialDirection.tag = "Direction";
        Text wellDone = Label(tutorialDirection.transform, "Well done", "Well done!");
        wellDone.color = Color.white;
        ColorFade fade = Add<ColorFade>(wellDone.gameObject);
        fade.endColor = Color.white;
        fade.duration = 0.5f;
        wellDone.gameObject.SetActive(false);
        panels.Add(wellDone.gameObject);
        Add<Flow>(tutorialDirection).activateItems = new[] { wellDone.gameObject };
        foreach (Canvas page in pages)
        {
            // Opening any page hides the other two pages and the "Well done" text.
            page.GetComponent<Flow>().deactivateCanvases = pages.Where(p => p != page).ToArray();
            page.GetComponent<Flow>().deactivateItems = new[] { wellDone.gameObject };
        }
        closing.deactivateCanvases = pages;
        closing.deactivateItems = new[] { wellDone.gameObject };
        GameObject congrats = Obj("Tutorial congrats", c, 0.001f);
        Add<TutorialCongrats>(congrats);
    }

    /// <summary>Gives every inspector reference still unassigned a blank object of its type.</summary>
    void FillBlanks()
    {
        // Prefab components are added explicitly alongside Engine.Everything.
        var all = Engine.Everything().Concat(prefabs.SelectMany(p => p.GetComponentsInChildren<Component>())).ToList();
        foreach (Component comp in all)
        {
            // Only MonoBehaviours are filled, so engine components keep their own fields.
            if (!(comp is MonoBehaviour)) continue;
            foreach (FieldInfo f in comp.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Only fields the inspector would show are considered: public ones and
                // [SerializeField] ones. Any field already holding a UnityEngine.Object is left
                // alone.
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(comp) is UnityEngine.Object) continue;
                object blank = Blank(f.FieldType, f.Name);
                if (blank != null) f.SetValue(comp, blank);
            }
        }
    }

    /// <summary>
    /// GameObjects become inactive children of placeholders. Sprites, clips and mixers are
    /// constructed directly. An engine component type gets a placeholder object: Transform,
    /// RectTransform and Component receive its transform, other types get a new component. Any
    /// other type returns null and stays unassigned.
    /// </summary>
    object Blank(Type type, string name)
    {
        if (type == typeof(GameObject)) return Obj(name, placeholders.transform);
        if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(AudioMixer))
            return Activator.CreateInstance(type);
        if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Component).Assembly)
        {
            GameObject go = Obj(name, placeholders.transform);
            return type.IsAssignableFrom(typeof(RectTransform)) ? go.transform : go.AddComponent(type);
        }
        return null;
    }
}
