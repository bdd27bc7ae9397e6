// Stand-in for the game's core: the start, the mod list, extensible enums and the helpers the mod calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class ExtEnum<T> where T : ExtEnum<T>
{
    public readonly string value;
    public ExtEnum(string value, bool requestLoad = false) => this.value = value;
    public override string ToString() => value;
    public override bool Equals(object obj) => obj is ExtEnum<T> e && e.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a?.value == b?.value;
    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
}

public class SoundID : ExtEnum<SoundID>
{
    public SoundID(string value, bool requestLoad = false) : base(value, requestLoad) { }
}

public static class ModManager
{
    public class Mod
    {
        public string id, version, path;
        public Assembly assembly;
    }

    public static List<Mod> ActiveMods = new();
}

public static class AssetManager
{
    /// <summary>The first active mod's folder that holds the path, else the path in the last one.</summary>
    public static string ResolveFilePath(string path)
    {
        var found = ModManager.ActiveMods.Select(m => System.IO.Path.Combine(m.path ?? "", path)).Where(p => System.IO.File.Exists(p) || System.IO.Directory.Exists(p));
        // When no active mod holds the path, this stub falls back to the last mod's folder, or to
        // the bare path when there are no mods. The game falls back to its own asset folder.
        return found.FirstOrDefault() ?? System.IO.Path.Combine(ModManager.ActiveMods.LastOrDefault()?.path ?? "", path);
    }
}

public static class MachineConnector
{
    private static readonly Dictionary<string, Menu.Remix.MixedUI.OptionInterface> registered = new();
    public static void SetRegisteredOI(string modID, Menu.Remix.MixedUI.OptionInterface oi) => registered[modID] = oi;
    public static Menu.Remix.MixedUI.OptionInterface GetRegisteredOI(string modID) => registered.TryGetValue(modID, out var oi) ? oi : null;
}

public class InGameTranslator
{
    /// <summary>
    /// Text comes back unchanged, which in the game happens only when English is the selected
    /// language.
    /// </summary>
    public string Translate(string s) => s;
}

/// <summary>The game: started with its active mods, it loads their plug-ins and runs their init.</summary>
public class RainWorld : MonoBehaviour
{
    public Dictionary<string, FShader> Shaders = new() { ["Basic"] = FShader.Basic };
    public InGameTranslator inGameTranslator = new();
    public Vector2 screenSize = new(1366f, 768f);
    public ProcessManager processManager;
    /// <summary>Host content: the rooms of a world, its connection lines ("A : B, C"), the palettes and effect colours.</summary>
    public Func<AbstractRoom[]> worldRooms = () => new AbstractRoom[0];
    public string[] worldData = new string[0];
    public Dictionary<int, Texture2D> palettes = new();
    public Dictionary<int, Color> effectColors = new();
    public bool flatIllustrations;

    public RainWorld(params ModManager.Mod[] mods)
    {
        RWCustom.Custom.rainWorld = this;
        processManager = new ProcessManager(this);
        ModManager.ActiveMods = mods.ToList();
        foreach (var mod in mods.Where(m => m.assembly != null)) BepInEx.BaseUnityPlugin.LoadPlugins(mod.assembly);
        OnModsInit();
        PostModsInit();
    }

    public void OnModsInit() { }
    public void PostModsInit() { }

    public void Update()
    {
        processManager.currentMainLoop?.RawUpdate(1f / 40f);
        Input.EndFrame();
    }
}

public class MainLoopProcess
{
    public ProcessManager manager;
    public ProcessManager.ProcessID ID;
    public MainLoopProcess(ProcessManager manager) => this.manager = manager;
    public virtual void RawUpdate(float dt) { }
}

public class ProcessManager
{
    public class ProcessID : ExtEnum<ProcessID>
    {
        public ProcessID(string value, bool requestLoad = false) : base(value, requestLoad) { }
        public static readonly ProcessID Credits = new("Credits");
    }

    public RainWorld rainWorld;
    public MainLoopProcess currentMainLoop;
    public bool statsAfterCredits;

    public ProcessManager(RainWorld rainWorld) => this.rainWorld = rainWorld;

    /// <summary>
    /// This stub switches at once to a bare process that does nothing. The game queues the request
    /// and builds the process for that ID over later updates.
    /// </summary>
    public void RequestMainProcessSwitch(ProcessID ID) => currentMainLoop = new MainLoopProcess(this) { ID = ID };
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x, y;
        public IntVector2(int x, int y) { this.x = x; this.y = y; }
    }

    public static class Custom
    {
        public static RainWorld rainWorld;
        public static bool DistLess(Vector2 a, Vector2 b, float dist) => (a - b).magnitude < dist;
        public static Vector2 DirVec(Vector2 a, Vector2 b) => (b - a) * (1f / Math.Max((b - a).magnitude, 0.0001f));
        public static float LerpMap(float val, float fromA, float fromB, float toA, float toB) => Mathf.Lerp(toA, toB, (val - fromA) / (fromB - fromA));
        public static FFont GetDisplayFont() => new();
    }
}
