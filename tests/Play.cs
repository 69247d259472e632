/*
 * Runs one game inside the test process on a unique temp folder that serves as the save folder. An
 * optional prepare step writes save files into the folder. Start then restores the game assembly's
 * static fields, creates a Host on the folder and lets half a second pass. Tests drive the Host
 * through Do and read the saves back through Level and Data. Dispose fails the test if the engine
 * logged errors. Statics and the engine are shared, so parallel tests are turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One game, started as the player starts it, on an empty temporary save folder.</summary>
public sealed class Play : IDisposable
{
    public readonly string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "atom-test-" + Guid.NewGuid().ToString("N"));
    public Host host;
    public readonly List<string> output = new List<string>();

    /// <summary>prepare writes save files before the game starts.</summary>
    public Play(Action<Play> prepare = null)
    {
        Directory.CreateDirectory(dir);
        prepare?.Invoke(this);
        Start();
    }

    /// <summary>
    /// Shared by every Play in the process: the first Start records the values and later Starts
    /// restore them.
    /// </summary>
    static Dictionary<System.Reflection.FieldInfo, object> initialStatics;

    /// <summary>Starts the player, with the game's static fields as a new process has them.</summary>
    public void Start()
    {
        // Constants and readonly fields are skipped. Reference values are restored as the same
        // objects, so changes made inside such an object remain.
        var fields = typeof(GameController).Assembly.GetTypes()
            .SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);
        if (initialStatics == null) initialStatics = fields.ToDictionary(f => f, f => f.GetValue(null));
        else foreach (var f in initialStatics) f.Key.SetValue(null, f.Value);
        host = new Host(dir);
        Do("wait 0.5");
    }

    public Scene Scene => host.scene;
    public UIManager.State State => Scene.ui.state;

    public List<string> Do(params string[] commands)
    {
        var lines = commands.SelectMany(c => host.Do(c)).ToList();
        output.AddRange(lines);
        return lines;
    }

    public string Path(string name) => System.IO.Path.Combine(dir, name + ".json");
    public bool Exists(string name) => File.Exists(Path(name));

    public LevelData Level(string name)
    {
        var data = new LevelData();
        // Fills a fresh object, so fields missing from the file keep their defaults.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path(name)), data);
        return data;
    }

    public GameData Data()
    {
        var data = new GameData();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path("gamedata")), data);
        return data;
    }

    public void Write(string name, object data) => File.WriteAllText(Path(name), JsonUtility.ToJson(data));

    /// <summary>Writes a level file: atoms as (x, y, bits, movable).</summary>
    public void WriteLevel(string name, int minSwipes, int[] recipe, params (float x, float y, int bits, bool movable)[] atoms)
    {
        var level = new LevelData { enabled = true, minSwipes = minSwipes, recipe = recipe.ToList() };
        foreach (var a in atoms)
            level.elements.Add(new Element { positionX = a.x, positionY = a.y, type = "Atom", state = a.bits, movable = a.movable });
        Write(name, level);
    }

    public List<Atom> Atoms => UnityEngine.Object.FindObjectsOfType<Atom>().ToList();

    public void Dispose()
    {
        // The errors are copied before Engine.Reset and asserted after the folder is deleted, so a
        // failing test still removes its folder.
        var errors = Engine.Errors.Select(e => e.ToString()).ToList();
        Engine.Reset(null);
        Directory.Delete(dir, true);
        Assert.Empty(errors);
    }
}
