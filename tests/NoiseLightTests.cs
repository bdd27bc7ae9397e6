/*
 * Checks that noises and sounds light up the object that made them, or an object near the sound,
 * and that the tracked light is kept per object in noiseLightTables. A light is made only for
 * noises loud enough and in the room the camera shows. Moving the camera to a new room lights the
 * noises there and drops the old room's light from that room.
 */
using System.Linq;
using Darkness;
using Darkness.Hooks;
using Noise;
using RWCustom;
using UnityEngine;
using Xunit;

public class NoiseLightTests
{
    /// <summary>
    /// Returns null when the object has no light in the table.
    /// </summary>
    private static SessionHooks.NoiseLight LightOf(PhysicalObject o) => SessionHooks.noiseLightTables.TryGetValue(o, out var l) ? l : null;

    [Fact]
    public void NoisesLightTheirSourceAndTheCameraLightsANewRoom()
    {
        var game = Host.Story(Plugin.Dark);
        var fly = game.Creature(CreatureTemplate.Type.Fly, 0, 12, 5).realizedCreature;
        var room = fly.room;
        // A loudness of 150 from the fly creates a light. A later, quieter 90 reuses the same
        // light rather than making a new one.
        room.InGameNoise(new InGameNoise(fly.firstChunk.pos, 150f, fly, 1f));
        var light = LightOf(fly);
        Assert.NotNull(light);
        Host.Frames(1);
        var sprite = game.cameras[0].spriteLeasers.Single(l => l.drawableObject == light).sprites[0];
        Assert.True(sprite.isVisible);
        Assert.Equal(("DarknessNoiseGridBase", fly.firstChunk.pos), (sprite.shader.name, new Vector2(sprite.x, sprite.y)));
        room.InGameNoise(new InGameNoise(fly.firstChunk.pos, 90f, fly, 1f));
        Assert.Same(light, LightOf(fly));

        var silent = game.Creature(CreatureTemplate.Type.Fly, 0, 14, 5).realizedCreature;
        // Here 120 from the fly is not enough for a light, and a noise with no source object
        // lights nothing even at 150.
        room.InGameNoise(new InGameNoise(silent.firstChunk.pos, 120f, silent, 1f));
        room.InGameNoise(new InGameNoise(silent.firstChunk.pos, 150f, null, 1f));
        Assert.Null(LightOf(silent));

        var inB = game.Creature(CreatureTemplate.Type.Fly, 1, 4, 4);
        var roomB = game.world.GetAbstractRoom("B").RealizeRoom(game.world, game);
        // Room B is not on camera, so its noise makes no light. Two frames after the player moves
        // there, the fly in B is lit and the old light is gone from room A.
        roomB.InGameNoise(new InGameNoise(inB.realizedCreature.firstChunk.pos, 150f, inB.realizedCreature, 1f));
        Assert.Null(LightOf(inB.realizedCreature));
        game.Player().SpitOutOfShortCut(new IntVector2(3, 3), roomB, true);
        Host.Frames(2);
        Assert.NotNull(LightOf(inB.realizedCreature));
        Assert.DoesNotContain(light, room.updateList);
    }

    [Fact]
    public void SoundsAndMovementMakeNoises()
    {
        var game = Host.Story(Plugin.Dark);
        var a = game.Creature(CreatureTemplate.Type.Fly, 0, 12, 5).realizedCreature;
        var b = game.Creature(CreatureTemplate.Type.Fly, 0, 20, 5).realizedCreature;
        // A sound played on a chunk at volume 2 lights that chunk's owner.
        a.room.PlaySound(new SoundID("Hit"), a.firstChunk, false, 2f, 1f, false);
        Assert.NotNull(LightOf(a));
        // A sound played at a point 30 px from b lights b at volume 2 but not at volume 1.
        a.room.PlaySound(new SoundID("Hit"), b.firstChunk.pos + new Vector2(30f, 0f), 1f, 1f);
        Assert.Null(LightOf(b));
        a.room.PlaySound(new SoundID("Hit"), b.firstChunk.pos + new Vector2(30f, 0f), 2f, 1f);
        Assert.NotNull(LightOf(b));
        var spear = new AbstractSpear(game.world, null, new WorldCoordinate(0, 50, 5, -1), game.GetNewID(), false);
        game.world.GetAbstractRoom(0).AddEntity(spear);
        spear.RealizeInRoom();
        var d = game.Creature(CreatureTemplate.Type.Fly, 0, 51, 5).realizedCreature;
        // A sound 5 px left of the spear lights the fly one tile away but not the spear itself.
        a.room.PlaySound(new SoundID("Hit"), spear.realizedObject.firstChunk.pos - new Vector2(5f, 0f), 2f, 1f);
        Assert.Equal((false, true), (LightOf(spear.realizedObject) != null, LightOf(d) != null));

        var c = game.Creature(CreatureTemplate.Type.Fly, 0, 30, 5).realizedCreature;
        // A body chunk of mass 2 moving at 5 px per frame makes a noise loud enough to be lit
        // within one frame.
        c.mainBodyChunk.mass = 2f;
        c.mainBodyChunk.vel = new Vector2(5f, 0f);
        Host.Frames(1);
        Assert.NotNull(LightOf(c));
    }
}
