/*
 * Checks that an oracle added to the Dark player's room gets a noise light while the camera
 * follows the Dark player, and gets none once the camera follows a White player instead.
 */
using Darkness;
using Darkness.Hooks;
using RWCustom;
using Xunit;

public class OracleTests
{
    /// <summary>
    /// Places a new oracle at (15, 10) in the first player's room and runs one frame so the light
    /// can be made.
    /// </summary>
    private static Oracle Oracle(RainWorldGame game)
    {
        var room = game.Player().room;
        var oracle = new Oracle(new AbstractPhysicalObject(game.world, new AbstractPhysicalObject.AbstractObjectType("Oracle"), null, new WorldCoordinate(0, 15, 10, -1), game.GetNewID()), room);
        room.AddObject(oracle);
        Host.Frames(1);
        return oracle;
    }

    [Fact]
    public void ASilentOracleIsLitOnlyForTheDarkPlayersCamera()
    {
        var game = Host.Story(Plugin.Dark);
        Assert.True(SessionHooks.noiseLightTables.TryGetValue(Oracle(game), out _));

        var other = game.SpawnPlayer("A", new IntVector2(8, 5), SlugcatStats.Name.White);
        game.cameras[0].ChangeCameraToPlayer(other);
        Assert.False(SessionHooks.noiseLightTables.TryGetValue(Oracle(game), out _));
    }
}
