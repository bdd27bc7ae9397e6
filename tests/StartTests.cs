/*
 * Checks the start-up: the plugin loads its shader, options, character name and dream. Another
 * mod's failing init is logged before Darkness inits, Debug.Log output is held until the next game
 * update, and a failing world-loading step is logged while the game still spawns a player.
 */
using Darkness;
using Darkness.Option;
using Nutils.hook;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartLoadsThePlugInAndItsInit()
    {
        var rw = Host.Rw;
        Assert.True(rw.Shaders.ContainsKey("DarknessNoiseGridBase"));
        Assert.IsType<DarknessOptions>(MachineConnector.GetRegisteredOI("darkness"));
        Assert.Equal("darkness", Plugin.Dark.value);
        Assert.Contains(DreamSessionHook.dreams, d => d.GetType().Name == "DarknessDream");
    }

    [Fact]
    public void AnotherModsFailingInitIsLoggedAndDarknessStillInits()
    {
        // The failure line and its exception text must both come before Darkness's init message in
        // the start log.
        int failed = Host.StartLog.IndexOf("Other mod init failed");
        Assert.True(failed >= 0 && Host.StartLog.IndexOf("failing init", failed) > failed);
        Assert.True(Host.StartLog.IndexOf("[Darkness] Darkness mod inited!") > failed);
    }

    [Fact]
    public void DebugLogIsQueuedUntilTheNextGameUpdate()
    {
        Host.Frames(1);
        Host.TakeLog();
        // Lines logged between updates show up only after the next frame, in the order they were
        // logged.
        Debug.Log("first");
        Debug.Log("second");
        Assert.DoesNotContain("first", Host.TakeLog());
        Host.Frames(1);
        string log = Host.TakeLog();
        Assert.True(log.IndexOf("first") >= 0 && log.IndexOf("first") < log.IndexOf("second"));
    }

    [Fact]
    public void AFailingWorldLoadingStepIsLoggedAndTheGameGoesOn()
    {
        Host.TakeLog();
        // A link to a room that is not in the world makes the MappingRooms step throw a
        // NullReferenceException. The game still spawns the player.
        var game = Host.Story(Plugin.Dark, worldData: new[] { "A : NOWHERE" });
        Host.Frames(1);
        string log = Host.TakeLog();
        Assert.Contains("NullReferenceException", log);
        Assert.Contains("MappingRooms", log);
        Assert.NotNull(game.Player());
    }
}
