/*
 * Checks the light that follows the Dark player when only the light option is on. It starts at
 * about 0.4 strength, brightens after a tap of the brighten key and fades again. It moves with its
 * player between rooms, and a light whose player leaves the camera's room is not drawn. With the
 * light option off, no light is made.
 */
using System.Linq;
using Darkness;
using Darkness.Objects;
using RWCustom;
using UnityEngine;
using Xunit;

public class HologramLightTests
{
    [Fact]
    public void TheLightAroundTheDarkPlayerBrightensAndFollowsIt()
    {
        // enableDark is turned off first, since OptionsTests shows the light box forced off while
        // darkness is on.
        Plugin.options.enableLight.Value = true;
        Plugin.options.enableDark.Value = false;
        var game = Host.Story(Plugin.Dark);
        var player = game.Player();
        Host.Frames(1);
        var light = player.room.updateList.OfType<HologramLight>().Single();
        Assert.InRange(light.Muti, 0.39f, 0.41f);
        var sprite = game.cameras[0].spriteLeasers.Single(l => l.drawableObject == light).sprites[0];
        // The sprite sits on the player's x, and its width is 400 times the strength, about 160 px
        // at 0.4.
        Assert.Equal((player.mainBodyChunk.pos.x, true, 400f * light.Muti), (sprite.x, sprite.isVisible, sprite.width));

        // LeftControl is the default brighten key. One held frame is enough to raise the strength
        // above 0.9 within 200 frames, and it sinks below 0.5 after 1300 more.
        Input.held.Add(KeyCode.LeftControl);
        Host.Frames(1);
        Input.held.Clear();
        Host.Frames(199);
        Assert.True(light.Muti > 0.9f);
        Host.Frames(1300);
        Assert.True(light.Muti < 0.5f);

        var roomB = game.world.GetAbstractRoom("B").RealizeRoom(game.world, game);
        var second = game.SpawnPlayer("A", new IntVector2(8, 5)).realizedCreature as Player;
        Host.Frames(1);
        var secondLight = player.room.updateList.OfType<HologramLight>().Single(l => l != light);
        // A second player's light gets no sprite once that player is in a room the camera is not
        // showing.
        second.SpitOutOfShortCut(new IntVector2(3, 3), roomB, true);
        Host.Frames(1);
        Assert.DoesNotContain(game.cameras[0].spriteLeasers, l => l.drawableObject == secondLight);
        // The first player's light is moved into room B along with it.
        player.SpitOutOfShortCut(new IntVector2(3, 3), roomB, true);
        Host.Frames(1);
        Assert.Same(roomB, light.room);
        Assert.Contains(light, roomB.updateList);

        Plugin.options.enableLight.Value = false;
        Plugin.options.enableDark.Value = true;
        game = Host.Story(Plugin.Dark);
        Host.Frames(1);
        Assert.Empty(game.Player().room.updateList.OfType<HologramLight>());
    }
}
