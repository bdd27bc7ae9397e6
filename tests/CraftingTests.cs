/*
 * Binds the crafting key to C, then holds it over set numbers of frames in a Dark story game: 79
 * frames at karma 5 make nothing, 170 frames put a DarkSpear in hand and show karma 4 with the
 * small karma sprite, and 80 more absorb the spear and bring the display back to 5. At karma 0 a
 * 100-frame hold makes nothing.
 */
using System.Linq;
using Darkness;
using Darkness.Objects;
using RWCustom;
using UnityEngine;
using Xunit;

public class CraftingTests
{
    /// <summary>
    /// Keeps C in Input.held across the given frames, then clears every held key, so the frame
    /// after a hold runs with nothing pressed.
    /// </summary>
    private static void Hold(int frames)
    {
        Input.held.Add(KeyCode.C);
        Host.Frames(frames);
        Input.held.Clear();
    }

    [Fact]
    public void HoldingTheKeyCraftsAndAbsorbsDarkSpearsWithKarma()
    {
        Plugin.options.craftingKey[0].Value = "C";
        var game = Host.Story(Plugin.Dark);
        var player = game.Player();
        var save = game.GetStorySession.saveState.deathPersistentSaveData;
        var meter = game.cameras[0].hud.karmaMeter;
        save.karma = 5;
        Hold(79);
        Host.Frames(1);
        Assert.All(player.grasps, g => Assert.Null(g));

        Hold(170);
        var spear = Assert.IsType<DarkSpear>(player.grasps.Single(g => g != null).grabbed);
        Assert.Equal((new IntVector2(4, 7), 40, "smallKarma4-7"), (meter.displayKarma, meter.scavDroppedTimer, meter.karmaSprite.element.name));

        Host.Frames(1);
        Hold(80);
        Assert.All(player.grasps, g => Assert.Null(g));
        Assert.True(spear.slatedForDeletetion);
        Assert.Equal(new IntVector2(5, 7), meter.displayKarma);

        save.karma = 0;
        Hold(100);
        Assert.All(player.grasps, g => Assert.Null(g));
        // Plugin.options is static, so the binding is set back to None here to keep later tests
        // from seeing C bound.
        Plugin.options.craftingKey[0].Value = "None";
    }
}
