using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game through the host's own code, once per test: the game and the stand-ins keep static state
/// (singletons, static events), so each boot starts from fresh statics and new save and cloud folders.
/// </summary>
public static class TestGame
{
    public static string Save;
    public static string Cloud;

    public static void Boot(string save = null, string cloud = null)
    {
        ResetStatics();
        Engine.SeedRandom(7);
        Save = save ?? NewFolder();
        Cloud = cloud ?? NewFolder();
        Host.Program.Boot(Save, Cloud);
    }

    public static void BootToMenu(params string[] closedMissions) { BootToMenu(null, closedMissions); }

    /// <summary>Boots once to get a profile, closes the given missions through the game's own API, lets prepare write the
    /// save, and boots again into the menu.</summary>
    public static void BootToMenu(Action prepare, params string[] closedMissions)
    {
        Boot();
        RunUntil(() => Game.Missions != null);
        foreach (string mission in closedMissions)
            Game.Missions.SetSavedMissionState(mission, MissionManager.MissionState.Closed);
        prepare?.Invoke();
        Boot(Save, Cloud);
        RunUntil(MenuShown);
    }

    /// <summary>Opens a building's screen as the player does: its tile on the star meadow, then the work button.</summary>
    public static T Open<T>(string tile) where T : GUIScreen
    {
        Screen_StarMeadow meadow = UnityEngine.Object.FindObjectOfType<Screen_StarMeadow>();
        meadow.transform.Find(tile).GetComponent<GUIWorker>().OnWorkerClicked();
        Assert.True(meadow.transform.Find("ButtonsGrid/WorkButton").gameObject.activeInHierarchy);
        meadow.OnWorkButtonClicked();
        RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null && MenuFaded());
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>The star meadow is up and the fader has uncovered it.</summary>
    public static bool MenuShown()
    {
        return UnityEngine.Object.FindObjectOfType<Screen_StarMeadow>() != null && MenuFaded();
    }

    /// <summary>The menu's fader has uncovered the screen.</summary>
    public static bool MenuFaded() { return UnityEngine.Object.FindObjectOfType<FadingScreen>().GetComponent<UIWidget>().alpha == 0f; }

    public static string NewFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>Runs frames until the condition holds; fails after the given seconds of game time.</summary>
    public static void RunUntil(Func<bool> condition, float seconds = 30f)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (!condition())
        {
            Assert.True(Time.realtimeSinceStartup < end, "condition not met in " + seconds + " s");
            Engine.Frame(Host.Program.FRAME);
        }
    }

    public static void Run(float seconds) { Host.Program.Run(seconds); }

    private static System.Collections.Generic.List<(FieldInfo, object)> s_Start;

    /// <summary>
    /// Sets every static field back to its value at the first boot of this process: the type initializers run
    /// once, so their values are kept then and given back (collections emptied) before each later boot.
    /// </summary>
    private static void ResetStatics()
    {
        if (s_Start == null)
        {
            s_Start = new System.Collections.Generic.List<(FieldInfo, object)>();
            var types = new System.Collections.Generic.List<Type>();
            foreach (Assembly a in new[] { typeof(Engine).Assembly, typeof(Game).Assembly })
            {
                types.AddRange(a.GetTypes().Where(t => !t.IsGenericTypeDefinition));
                types.AddRange(a.GetTypes().SelectMany(Bases).Where(t => t.IsGenericType && !t.IsGenericTypeDefinition));
            }
            types = types.Distinct().ToList();
            foreach (Type t in types) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (Type t in types)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral) s_Start.Add((f, f.GetValue(null)));
            return;
        }
        foreach ((FieldInfo f, object value) in s_Start)
        {
            if (!f.IsInitOnly) f.SetValue(null, value);
            value?.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
        }
    }

    private static System.Collections.Generic.IEnumerable<Type> Bases(Type t)
    {
        for (Type b = t.BaseType; b != null; b = b.BaseType) yield return b;
    }
}
