/*
 * Checks dark spears. The dark flag is written into the saved string before other attributes and
 * survives a reload, and such a spear is realized and drawn as a DarkSpear. Only a kill by a dark
 * spear thrown by a player feeds that player, and only once per victim.
 */
using Darkness;
using Darkness.Objects;
using RWCustom;
using UnityEngine;
using Xunit;

public class SpearTests
{
    /// <summary>
    /// Puts a spear at (6, 5) in room 0, marked dark before it is added to the room.
    /// </summary>
    private static AbstractSpear Spear(RainWorldGame game, bool dark)
    {
        var spear = new AbstractSpear(game.world, null, new WorldCoordinate(0, 6, 5, -1), game.GetNewID(), false);
        if (dark) SpearHook.SetDarkForSpear(spear);
        game.world.GetAbstractRoom(0).AddEntity(spear);
        return spear;
    }

    /// <summary>
    /// Calls HitSomething directly with a collision on the target's first chunk, so no throw or
    /// flight is needed.
    /// </summary>
    private static void Hit(Spear spear, Creature target) => spear.HitSomething(new SharedPhysics.CollisionResult(target, target.firstChunk, null, true, target.firstChunk.pos), false);

    [Fact]
    public void ADarkSpearIsSavedLoadedRealizedAndFeedsItsThrowerOnAKill()
    {
        var game = Host.Story(Plugin.Dark);
        var saved = Spear(game, true);
        saved.unrecognizedAttributes = new[] { "customData" };
        string text = saved.ToString();
        // The dark flag is saved as 1D, ahead of the unrecognized attribute, so a load can read
        // both.
        Assert.EndsWith("<oA>1D<oA>customData", text);
        var loaded = SaveState.AbstractPhysicalObjectFromString(game.world, text) as AbstractSpear;
        loaded.RealizeInRoom();
        var spear = Assert.IsType<DarkSpear>(loaded.realizedObject);
        Host.Frames(1);
        var sprite = game.cameras[0].spriteLeasers.Find(l => l.drawableObject == spear).sprites[0];
        Assert.Equal("texture/DarkSpear", sprite.element.name);

        var fly = game.Creature(CreatureTemplate.Type.Fly, 0, 10, 5).realizedCreature;
        spear.thrownBy = game.Player();
        Hit(spear, fly);
        Assert.True(fly.dead);
        // One kill gives one food pip. Hitting the already dead fly again gives no more.
        Assert.Equal(1, game.Player().playerState.foodInStomach);
        Hit(spear, fly);
        Assert.Equal(1, game.Player().playerState.foodInStomach);
    }

    [Fact]
    public void OnlyDarkSpearsOfPlayersFeedAndALizardFeedsOnce()
    {
        var game = Host.Story(Plugin.Dark);
        var player = game.Player();
        Spear(game, true).RealizeInRoom();
        var plain = Spear(game, true);
        SpearHook.RemoveDarkForSpear(plain);
        // With the flag removed the spear saves 0D and loads as a plain Spear, whose kill is not
        // meant to feed, as the zero food checked below confirms.
        Assert.Contains("<oA>0D", plain.ToString());
        var reloaded = SaveState.AbstractPhysicalObjectFromString(game.world, plain.ToString());
        reloaded.RealizeInRoom();
        var plainSpear = Assert.IsType<Spear>(reloaded.realizedObject);
        plainSpear.thrownBy = player;
        Hit(plainSpear, game.Creature(CreatureTemplate.Type.Fly, 0, 10, 5).realizedCreature);

        Spear(game, true).RealizeInRoom();
        // A dark spear thrown by a scavenger kills without feeding the player.
        var byScav = new AbstractSpear(game.world, null, new WorldCoordinate(0, 6, 5, -1), game.GetNewID(), false, 0.5f);
        SpearHook.SetDarkForSpear(byScav);
        byScav.RealizeInRoom();
        ((Spear)byScav.realizedObject).thrownBy = game.Creature(CreatureTemplate.Type.Scavenger, 0, 8, 5).realizedCreature;
        Hit((Spear)byScav.realizedObject, game.Creature(CreatureTemplate.Type.Fly, 0, 11, 5).realizedCreature);
        Assert.Equal(0, player.playerState.foodInStomach);

        var dark = new AbstractSpear(game.world, null, new WorldCoordinate(0, 6, 5, -1), game.GetNewID(), false, true);
        SpearHook.SetDarkForSpear(dark);
        dark.RealizeInRoom();
        var darkSpear = (Spear)dark.realizedObject;
        darkSpear.thrownBy = player;
        var lizard = game.Creature(CreatureTemplate.Type.BlackLizard, 0, 12, 5).realizedCreature;
        Hit(darkSpear, lizard);
        Host.Frames(1);
        // Two hits one frame apart kill the lizard. The spear's damage bonus reads 64, and the
        // player is fed one pip rather than one per hit.
        Hit(darkSpear, lizard);
        Assert.True(lizard.dead);
        Assert.Equal(64f, darkSpear.spearDamageBonus);
        Assert.Equal(1, player.playerState.foodInStomach);
    }

    [Fact]
    public void WithTheDevFileKGivesTheDarkPlayerADarkSpear()
    {
        var game = Host.Story(Plugin.Dark);
        // K works because Host writes the dev file into the mod folder. One held frame puts a
        // DarkSpear in the player's first grasp.
        Input.held.Add(KeyCode.K);
        Host.Frames(1);
        Input.held.Clear();
        Assert.IsType<DarkSpear>(game.Player().grasps[0].grabbed);
    }
}
