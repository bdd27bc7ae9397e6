/*
 * The first test checks the camera of a Dark player in a Dark story game. Its palette texture
 * takes pixels from palette 10, the level and background graphics are hidden, and the player's
 * room loses its RoofTopView effect. Switching the camera to a White player brings back palette 0
 * and the graphics. The second test checks light sources, a light beam, a spear and a custom
 * triangle mesh, first under the Dark player and then after the same switch.
 */
using System.Linq;
using Darkness;
using RWCustom;
using UnityEngine;
using Xunit;

public class DarkViewTests
{
    /// <summary>
    /// The Mesh gets a clone of this array, so changes to its vertex colors cannot alter the
    /// expected values used in the last assertion.
    /// </summary>
    private static readonly Color[] meshColors = { Color.red, new(0f, 1f, 0f), new(0f, 0f, 1f) };

    private class Mesh : CosmeticSprite
    {
        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            sLeaser.sprites = new FSprite[] { new TriangleMesh("Futile_White", 3, true) { verticeColors = (Color[])meshColors.Clone() } };
            AddToContainer(sLeaser, rCam, null);
        }
    }

    /// <summary>
    /// Room "A" whose settings carry one RoofTopView effect; a Dark story removes it, and the last
    /// assertion of the test shows a White story keeps it.
    /// </summary>
    private static AbstractRoom RoofRoom() => new("A", new IntVector2[0], new RoomSettings { effects = { new RoomSettings.RoomEffect { type = RoomSettings.RoomEffect.Type.RoofTopView } } });

    [Fact]
    public void TheDarkPlayersCameraTakesTheDarkPaletteAndHidesTheLevel()
    {
        var game = Host.Story(Plugin.Dark, () => new[] { RoofRoom(), Host.Room("B") });
        var cam = game.cameras[0];
        Host.Frames(1);
        // Pixel (3, 4) of the camera's palette texture must equal pixel (3, 12) of palette 10
        // under the Dark player, and of palette 0 after the switch.
        Assert.Equal(Host.Rw.palettes[10].GetPixel(3, 12), cam.paletteTexture.GetPixel(3, 4));
        Assert.False(cam.levelGraphic.isVisible || cam.backgroundGraphic.isVisible);
        Assert.Empty(game.Player().room.roomSettings.effects);

        cam.ChangeCameraToPlayer(game.SpawnPlayer("A", new IntVector2(8, 5), SlugcatStats.Name.White));
        Assert.Equal(Host.Rw.palettes[0].GetPixel(3, 12), cam.paletteTexture.GetPixel(3, 4));
        // The palette changes on the switch itself, but the graphics are checked as visible only
        // after one more frame has run.
        Host.Frames(1);
        Assert.True(cam.levelGraphic.isVisible && cam.backgroundGraphic.isVisible);

        // In arena a Dark player darkens the palette even while another player is not realized.
        var dark = game.Players[0];
        game.session = new ArenaGameSession(game) { Players = { new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Slugcat), null, new WorldCoordinate(0, 5, 5, -1), game.GetNewID()), dark } };
        // Called directly, so the palette is rebuilt from the arena session's player list without
        // running a frame.
        cam.ApplyPalette();
        Assert.Equal(Host.Rw.palettes[10].GetPixel(3, 12), cam.paletteTexture.GetPixel(3, 4));

        // The White story keeps its one RoofTopView effect, which ties the removal seen earlier to
        // the Dark player.
        Assert.Single(Host.Story(SlugcatStats.Name.White, () => new[] { RoofRoom() }).Player().room.roomSettings.effects);
    }

    [Fact]
    public void LightsGoOutAndBrightSpritesDarkenForTheDarkPlayer()
    {
        var game = Host.Story(Plugin.Dark);
        var room = game.Player().room;
        // Builds an abstract object at tile (9, 5) of room 0 and realizes it in that room.
        AbstractPhysicalObject Item(AbstractPhysicalObject.AbstractObjectType type)
        {
            var item = new AbstractPhysicalObject(game.world, type, null, new WorldCoordinate(0, 9, 5, -1), game.GetNewID());
            item.RealizeInRoom();
            return item;
        }
        var lantern = (Lantern)Item(AbstractPhysicalObject.AbstractObjectType.Lantern).realizedObject;
        var abstractSpear = new AbstractSpear(game.world, null, new WorldCoordinate(0, 9, 5, -1), game.GetNewID(), false);
        abstractSpear.RealizeInRoom();
        var spear = abstractSpear.realizedObject;
        var light = new LightSource(new Vector2(100f, 100f), false, Color.white, null) { rad = 300f };
        var beam = new LightBeam();
        room.AddObject(light);
        room.AddObject(beam);
        var mesh = new Mesh();
        room.AddObject(mesh);
        Host.Frames(2);
        FSprite[] Sprites(object o) => game.cameras[0].spriteLeasers.Single(l => l.drawableObject == o).sprites;
        // Under the Dark player the lantern's light and the added light both have radius 0, and
        // the lantern's light is tinted (0.5, 0.1, 0).
        Assert.Equal((0f, 0f, new Color(0.5f, 0.1f, 0f)), (lantern.lightSource.rad, light.rad, lantern.lightSource.color));
        Assert.Equal((0f, 0f), (Sprites(lantern)[2].scale, Sprites(lantern)[3].alpha));
        Assert.False(Sprites(beam)[0].isVisible);
        // The spear's first sprite is near black, (0.01, 0.01, 0.01), under the Dark player and is
        // white again after the switch.
        Assert.Equal(new Color(0.01f, 0.01f, 0.01f), Sprites(spear)[0].color);

        game.cameras[0].ChangeCameraToPlayer(game.SpawnPlayer("A", new IntVector2(8, 5), SlugcatStats.Name.White));
        Host.Frames(1);
        Assert.True(Sprites(beam)[0].isVisible);
        Assert.Equal(Color.white, Sprites(spear)[0].color);
        // Assert.Equal compares the arrays element by element, so each vertex must hold the red,
        // green or blue it was built with.
        Assert.Equal(meshColors, ((TriangleMesh)Sprites(mesh)[0]).verticeColors);
    }
}
