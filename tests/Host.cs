// The host's part for the tests: one started game (the two mended mods, then Darkness), rooms, palettes and frames.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RWCustom;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Another mod, loaded before Darkness, whose init fails.</summary>
[BepInEx.BepInPlugin("failing", "Failing", "1.0.0")]
public class FailingMod : BepInEx.BaseUnityPlugin
{
    private void OnEnable() => On.RainWorld.OnModsInit += (orig, self) => throw new InvalidOperationException("failing init");
}

public static class Host
{
    public static readonly StringWriter Log = new();
    public static string StartLog;
    public static readonly RainWorld Rw = Start();

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void StartFirst() => _ = Rw;

    private static RainWorld Start()
    {
        Console.SetOut(Log);
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "mod", "assets"))) root = Path.GetDirectoryName(root);
        // The mod's folder, with the file that turns on the dev spear key.
        string mod = Path.Combine(Path.GetTempPath(), "darkness-mod");
        foreach (var f in Directory.GetFiles(Path.Combine(root, "mod"), "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(mod, Path.GetRelativePath(Path.Combine(root, "mod"), f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to, true);
        }
        File.WriteAllText(Path.Combine(mod, "chantingpity.dev"), "");
        var rw = new RainWorld(
            new ModManager.Mod { id = "emeralds_features", assembly = typeof(EmeraldsTweaksRemix.WorldTweaks).Assembly },
            new ModManager.Mod { id = "unshackledcoop", assembly = typeof(UnshackledCoop.UnshackledCoop).Assembly },
            new ModManager.Mod { id = "failing", assembly = typeof(FailingMod).Assembly },
            new ModManager.Mod { id = "darkness", version = "1.1.0", path = mod, assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "Darkness.dll")) });
        rw.palettes[0] = Palette(0.6f);
        rw.palettes[10] = Palette(0.02f);
        rw.Update();
        StartLog = TakeLog();
        return rw;
    }

    /// <summary>Each row y of a palette is shade + y / 100.</summary>
    public static Texture2D Palette(float shade)
    {
        var texture = new Texture2D(32, 16);
        for (int x = 0; x < 32; x++)
            for (int y = 0; y < 16; y++) texture.SetPixel(x, y, new Color(shade + y / 100f, shade, shade));
        return texture;
    }

    public static AbstractRoom Room(string name, params IntVector2[] shortcuts) => new(name, shortcuts, new RoomSettings());

    /// <summary>A new story of the character in a world of the given rooms, with a player in the first at (5, 5).</summary>
    public static RainWorldGame Story(SlugcatStats.Name character, Func<AbstractRoom[]> rooms = null, string[] worldData = null)
    {
        Rw.worldRooms = rooms ?? (() => new[] { Room("A", new IntVector2(1, 1)), Room("B") });
        Rw.worldData = worldData ?? new[] { "A : B" };
        var game = new RainWorldGame(Rw.processManager, character);
        game.SpawnPlayer(game.world.abstractRooms[0].name, new IntVector2(5, 5));
        return game;
    }

    public static Player Player(this RainWorldGame game, int i = 0) => game.Players[i].realizedCreature as Player;

    public static AbstractCreature Creature(this RainWorldGame game, CreatureTemplate.Type type, int room, int x, int y)
    {
        var c = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(type), null, new WorldCoordinate(room, x, y, -1), game.GetNewID());
        game.world.GetAbstractRoom(room).AddEntity(c);
        c.RealizeInRoom();
        return c;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Rw.Update();
    }

    /// <summary>What was written since the last call.</summary>
    public static string TakeLog()
    {
        string s = Log.ToString();
        Log.GetStringBuilder().Clear();
        return s;
    }
}
