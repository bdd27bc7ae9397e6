/*
 * Checks the Dark story's start: it begins with a karma cap of 7 and two echoes met, while a White
 * story does not. An NPC with alt seed -10 becomes the white Dark pup, and the intro roll ends
 * with the Darkness illustration.
 */
using System.Linq;
using Darkness;
using MoreSlugcats;
using Xunit;

public class StoryTests
{
    [Fact]
    public void ADarkStoryMeetsTwoEchoesAndRaisesTheCap()
    {
        var save = Host.Story(Plugin.Dark).GetStorySession.saveState.deathPersistentSaveData;
        // The White story's cap of 4, checked below, shows the Dark story raises the cap from that
        // baseline.
        Assert.Equal(7, save.karmaCap);
        Assert.Equal(2, save.ghostsTalkedTo[GhostWorldPresence.GhostID.CC]);
        Assert.Equal(2, save.ghostsTalkedTo[GhostWorldPresence.GhostID.UW]);

        var other = Host.Story(SlugcatStats.Name.White).GetStorySession.saveState.deathPersistentSaveData;
        Assert.Equal(4, other.karmaCap);
        Assert.Empty(other.ghostsTalkedTo);
    }

    [Fact]
    public void AnNpcWithAltSeedMinusTenIsTheWhitePup()
    {
        var game = Host.Story(Plugin.Dark);
        var pup = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(MoreSlugcatsEnums.CreatureTemplateType.SlugNPC), null, new WorldCoordinate(0, 6, 5, -1), game.GetNewID());
        // The alt seed is set before realizing, so the stats are built with it. Hue 0, saturation
        // 0 and lightness 1 give white.
        pup.ID.altSeed = -10;
        pup.RealizeInRoom();
        var stats = (pup.realizedCreature as Player).npcStats;
        Assert.True(stats.Dark);
        Assert.Equal((0f, 0f, 1f), (stats.H, stats.S, stats.L));
    }

    [Fact]
    public void TheIntroRollShowsDarknessAfterSaint()
    {
        var names = new Menu.IntroRoll(Host.Rw.processManager).illustrationNames;
        // Darkness is added as the last name, right after Saint.
        Assert.Equal(new[] { "saint", "darkness" }, names.Skip(names.Length - 2));
    }
}
