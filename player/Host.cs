// The console side of the player: runs frames, feeds taps and swipes in, and prints what a screen
// would show. It has no game logic of its own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Host turns console commands into button clicks and touches on the built Scene, steps Engine
/// frames, and writes changes in electrons, arrows and UI state to the engine log as they happen.
/// </summary>
public class Host
{
    public readonly Scene scene;
    /// <summary>
    /// Watch compares against lastState, lastArrows and electrons, so it logs only changes.
    /// </summary>
    UIManager.State lastState;
    string lastArrows = "";
    int electrons;

    public Host(string dataPath)
    {
        scene = Scene.Load(dataPath);
        // Starting from the current state keeps the first Watch from announcing the screen the
        // scene loaded with.
        lastState = scene.ui.state;
    }

    /// <summary>Runs one command and then 2 s of game time (wait: its own time); returns what happened.</summary>
    public List<string> Do(string command)
    {
        // RemoveEmptyEntries lets repeated spaces between words pass without making empty words.
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var output = new List<string>();
        if (words.Length == 0) return output;
        switch (words[0])
        {
            case "tap":
                // The longest run of leading words that names a button; the rest of the line is its argument.
                Button button = null;
                // Tries the longest name first, so with words [tap, Skip, level] it tries "Skip
                // level" before "Skip". For "tap Email x y" it fails on "Email x y" and "Email x",
                // matches "Email" at n=1, and leaves tapArgument as "x y". The argument is set
                // before n drops, so it always matches the name just tried.
                for (int n = words.Length - 1; n > 0 && button == null; n--)
                {
                    string name = string.Join(" ", words.Skip(1).Take(n));
                    // A button matches by its object name or by its first child Text. It must also
                    // be on screen and interactable.
                    button = Buttons().FirstOrDefault(b => b.interactable && Names(b).Contains(name));
                    scene.tapArgument = string.Join(" ", words.Skip(1 + n));
                }
                if (button == null) output.Add("nothing to tap: " + string.Join(" ", words.Skip(1)));
                else button.onClick.Invoke();
                break;
            case "swipe":
                // Takes x and y as world coordinates, then a key of directions. The swipe length
                // in screen pixels is optional and defaults to 200.
                Swipe(Float(words[1]), Float(words[2]), words[3], words.Length > 4 ? Float(words[4]) : 200);
                break;
            case "wait":
                // wait skips the Watch and the two extra seconds that other commands get.
                Run(Float(words[1]));
                return Take(output);
            case "show":
                // show only reads the scene. It runs no frames and leaves Engine.Lines undrained
                // for the next command.
                output.AddRange(Show());
                return output;
            default:
                output.Add("unknown command: " + words[0]);
                return output;
        }
        // A Watch right after the click logs a screen change made by the click itself, before any
        // frame runs.
        Watch();
        Run(2);
        return Take(output);
    }

    static List<string> Take(List<string> output)
    {
        // Draining the engine log means each command reports only the lines written since the
        // previous command.
        output.AddRange(Engine.Lines);
        Engine.Lines.Clear();
        return output;
    }

    /// <summary>
    /// The invariant culture parses "0.5" the same way under any system locale.
    /// </summary>
    static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static readonly Dictionary<string, Vector2> directions = new Dictionary<string, Vector2> {
        ["up"] = new Vector2(0, 1), ["down"] = new Vector2(0, -1), ["left"] = new Vector2(-1, 0), ["right"] = new Vector2(1, 0),
        ["upleft"] = new Vector2(-1, 1), ["upright"] = new Vector2(1, 1), ["downleft"] = new Vector2(-1, -1), ["downright"] = new Vector2(1, -1) };

    void Swipe(float x, float y, string direction, float pixels)
    {
        Vector2 start = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
        Engine.Touch(TouchPhase.Began, start);
        Frame();
        // The direction is normalized so diagonals travel the same distance. For example, upright
        // at 200 px gives (1,1)/√2·200 ≈ (141, 141) from start. Began and Ended come one frame
        // apart.
        Engine.Touch(TouchPhase.Ended, start + directions[direction].normalized * pixels);
        Frame();
    }

    void Run(float seconds)
    {
        float end = Time.time + seconds;
        // The 1e-5 slack absorbs float error in Time.time. The cap of 240 frames per requested
        // second, 480 for Run(2), ends the loop even if time stops advancing.
        for (int i = 0; Time.time < end - 1e-5f && i < seconds * 240; i++) Frame();
    }

    void Frame()
    {
        Engine.Frame();
        Watch();
    }

    void Watch()
    {
        int flying = UnityEngine.Object.FindObjectsOfType<Electron>().Length;
        // Electrons are logged only when more are flying than at the last check. A falling count
        // just updates the stored number.
        if (flying > electrons) Engine.Log("[electrons] " + flying + " flying");
        electrons = flying;
        string arrows = string.Join(", ", Arrows());
        // An empty arrow list is not logged, but it is still stored, so the next non-empty set
        // gets logged.
        if (arrows != lastArrows && arrows != "") Engine.Log("[arrows] " + arrows);
        lastArrows = arrows;
        if (scene.ui.state == lastState) return;
        lastState = scene.ui.state;
        Engine.Log("[screen] " + lastState);
    }

    IEnumerable<string> Arrows()
    {
        DirectionUIManager d = scene.directions;
        // Substring(6) drops the "Arrow " prefix that Scene gives each arrow, so "Arrow up-left"
        // shows as "up-left".
        return new[] { d.up, d.down, d.left, d.right, d.ul, d.ur, d.ll, d.lr }.Where(a => a.enabled).Select(a => a.name.Substring(6));
    }

    /// <summary>On screen: it and its parents active, scaled to at least 0.5, under enabled Canvases.</summary>
    public static bool OnScreen(GameObject go)
    {
        // Walks from the object up to the root. Any inactive object, x or y scale under 0.5, or
        // disabled Canvas on that path hides it. Scene's 0.001-scaled panels count as hidden.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (!t.gameObject.activeSelf || t.localScale.x < 0.5f || t.localScale.y < 0.5f || canvas != null && !canvas.enabled) return false;
        }
        return true;
    }

    IEnumerable<Button> Buttons() => UnityEngine.Object.FindObjectsOfType<Button>().Where(b => OnScreen(b.gameObject));

    static string[] Names(Button b)
    {
        // The first Text in the button or its children is the label. With none, the second name is
        // null.
        Text label = b.GetComponentsInChildren<Text>().FirstOrDefault();
        return new[] { b.name, label?.text };
    }

    static string Colour(int bits)
    {
        int count = 0;
        // Counts the set bits. For example, bits 7 (0b111) gives 3, which is "yellow". The five
        // names cover zero to four set bits.
        for (; bits != 0; bits >>= 1) count += bits & 1;
        return new[] { "purple", "blue", "green", "yellow", "red" }[count];
    }

    /// <summary>
    /// A star with alpha 1 or more prints '*'. Scene's off colour has alpha 0.3, so it prints '.'.
    /// </summary>
    static string Stars(params Image[] stars) => new string(stars.Select(s => s.color.a >= 1 ? '*' : '.').ToArray());

    static string World(Vector3 p) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", p.x, p.y);

    public List<string> Show()
    {
        var lines = new List<string>();
        UIManager ui = scene.ui;
        lines.Add(string.Format("state {0}, mode {1}, level {2}, \"{3}\"", ui.state,
            GameController.Mode == 0 ? "cascade" : "puzzle", GameController.Level, scene.gc.levelText.text));
        lines.Add("panels: " + string.Join(", ", scene.panels.Where(OnScreen).Select(p => p.name)));
        // Scene places the atom order panel at y -80. A y above -79 means it has moved in.
        if (scene.hints.atomOrderRT.anchoredPosition.y > -79) lines.Add("atom order panel in");
        lines.Add("buttons: " + string.Join(", ", Buttons().Select(b =>
        {
            string label = Names(b)[1];
            // The label is shown in brackets only when it differs from the object name.
            string text = label == b.name || label == null ? b.name : b.name + " [" + label + "]";
            Click click = b.GetComponent<Click>();
            if (click != null && click.star1.enabled) text += " " + Stars(click.star1, click.star2, click.star3);
            return b.interactable ? text : text + " (off)";
        })));
        lines.Add("arrows: " + string.Join(", ", Arrows()));
        foreach (Atom atom in UnityEngine.Object.FindObjectsOfType<Atom>())
        {
            Vector3 p = atom.transform.position;
            lines.Add(string.Format("atom {0} bits {1} {2}{3}", World(p), atom.bits, Colour(atom.bits), atom.movable ? "" : " fixed"));
        }
        Color[] colours = scene.gc.atomic.GetComponent<Atom>().orbitalColors;
        // A slot whose colour sits at index k of orbitalColors becomes (1<<k)-1, a mask of k bits,
        // so Colour names index k. For example, index 2 gives 3, which is "green".
        var slots = scene.objective.slots.Where(i => OnScreen(i.gameObject)).Select(i => Colour((1 << Array.IndexOf(colours, i.color)) - 1));
        if (slots.Any()) lines.Add("objective: " + string.Join(", ", slots));
        GameObject finger = scene.gc.finger;
        // The finger is a UI element, so its position is read as a screen point and converted to
        // world.
        if (OnScreen(finger)) lines.Add("finger: level-1 hint at " + World(Camera.main.ScreenToWorldPoint(finger.transform.position)));
        if (scene.flick.GetComponent<SpriteRenderer>().enabled) lines.Add("finger: tutorial flick at " + World(scene.flick.transform.position));
        SoundController sound = scene.sound;
        if (OnScreen(sound.soundIcon.gameObject))
            lines.Add("sound: volume " + (sound.masterMixer.GetFloat("volume", out float volume) ? volume : 0) + " dB, icon " + sound.soundIcon.sprite?.name);
        SummaryManager sm = scene.summary;
        if (OnScreen(sm.gameObject) && sm.star1.enabled) lines.Add("summary stars: " + Stars(sm.star1, sm.star2, sm.star3));
        var texts = UnityEngine.Object.FindObjectsOfType<Text>()
            .Where(t => t.text != "" && OnScreen(t.gameObject) && !t.name.EndsWith(" label"));
        // Newlines are replaced so each text stays on one output line.
        foreach (Text t in texts) lines.Add("text " + t.name + ": " + t.text.Replace("\n", " / "));
        return lines;
    }
}
