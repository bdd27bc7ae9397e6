/*
 * Checks that a Dark story plays a dream when it sleeps at cycles 5, 9, 14, 20 and 23, and that
 * the dream hands control back to the story afterwards. Sleep builds a fixed seven-room world,
 * sets the cycle number and wins the cycle. It then reads the process manager's current main loop,
 * which is the dream game if one started. Each test checks one dream's setup: where Red stands,
 * the pup, lizards, scavengers or outpost. It then checks the event that returns the story game to
 * the main loop.
 */
using System.Linq;
using Darkness;
using Nutils.hook;
using RWCustom;
using UnityEngine;
using Xunit;

public class DreamTests
{
    /// <summary>A Dark story (or another character's) that sleeps at a cycle; the dream, if one plays.</summary>
    private static RainWorldGame Sleep(int cycle, SlugcatStats.Name character = null)
    {
        // The shortcuts on CC_A16, SB_D03 and SB_I01 are the ones the dreams use. The two-way link
        // between A and SB_A12 is what the cycle-23 test later expects to find cut.
        var story = Host.Story(character ?? Plugin.Dark, () => new[]
        {
            Host.Room("A"), Host.Room("CC_A16", new IntVector2(15, 3)), Host.Room("CC_A02"), Host.Room("GW_C11"),
            Host.Room("SB_D03", new IntVector2(1, 1)), Host.Room("SB_A12"), Host.Room("SB_I01", new IntVector2(1, 1), new IntVector2(2, 2), new IntVector2(3, 3))
        }, new[] { "A : SB_A12", "SB_A12 : A" });
        // The cycle is set before the win, so the sleep picks the dream from this number. After a
        // cycle-5 dream the story's cycle reads 6.
        story.GetStorySession.saveState.cycleNumber = cycle;
        story.Win(false);
        // A win with no dream still leaves a RainWorldGame as the main loop, so callers check its
        // session type to tell the two apart.
        return (RainWorldGame)Host.Rw.processManager.currentMainLoop;
    }

    /// <summary>
    /// First throws if no realized player has this slugcat name, which makes a test fail at once
    /// when the expected character is absent.
    /// </summary>
    private static Player Player(RainWorldGame game, string character) => game.Players.Select(p => p.realizedCreature as Player).First(p => p.playerState.slugcatCharacter.value == character);

    [Fact]
    public void ADarkStoryDreamsAtCycleFiveUntilRedReachesCCA02()
    {
        // Cycle 5 starts the first dream.
        var dream = Sleep(5);
        var red = Player(dream, "Red");
        // Red starts in CC_A16 at (15, 7), four tiles above the shortcut at (15, 3) that Sleep
        // gives the room.
        Assert.Equal(("CC_A16", 15, 7), (red.room.abstractRoom.name, red.abstractCreature.pos.x, red.abstractCreature.pos.y));
        Host.Frames(160);
        // The pup is found by alt seed -10, the same mark StoryTests shows turning an NPC into the
        // Dark white pup.
        var pup = red.room.abstractRoom.creatures.Single(c => c.ID.altSeed == -10).realizedCreature as Player;
        Assert.True(pup.npcStats.Dark);
        // During the opening the shortcut Red is beside stays locked and Red's input is held
        // pointing upward. After 40 more frames the controller is removed and Red can be steered
        // again.
        Assert.Contains(new IntVector2(15, 3), red.room.lockedShortcuts);
        Assert.Equal(1, red.input[0].y);
        Host.Frames(40);
        Assert.Null(red.controller);

        // Putting Red into CC_A02 ends the dream. One frame later the story game is the main loop
        // again and its cycle has moved from 5 to 6.
        red.SpitOutOfShortCut(new IntVector2(5, 5), dream.world.GetAbstractRoom("CC_A02").RealizeRoom(dream.world, dream), true);
        Host.Frames(1);
        Assert.Same(dream.storyGame, Host.Rw.processManager.currentMainLoop);
        Assert.Equal(6, dream.storyGame.GetStorySession.saveState.cycleNumber);

        // A White story at cycle 5, and a Dark story at cycle 6, wake up without dreaming.
        Assert.False(Sleep(5, SlugcatStats.Name.White).session is DreamGameSession);
        Assert.False(Sleep(6).session is DreamGameSession);
    }

    [Fact]
    public void InDreamThreeThePupHasNoKarmaAndIsDrawnBlack()
    {
        // Cycle 14 gives dream three.
        var dream = Sleep(14);
        var red = Player(dream, "Red");
        var pup = Player(dream, "Night");
        // The pup's karma cap is 0 while Red's is 9.
        Assert.Equal((0, 9), (pup.KarmaCap, red.KarmaCap));
        Assert.Equal(SlugcatStats.Name.Red, pup.slugcatStats.name);
        // The dream's rain cycle, 24000, is half the story's 48000.
        Assert.Equal(24000, dream.world.rainCycle.cycleLength);
        Assert.Equal(48000, dream.storyGame.world.rainCycle.cycleLength);
        Host.Frames(1);
        var sprites = dream.cameras[0].spriteLeasers.Single(l => l.drawableObject == pup.graphicsModule).sprites;
        // The pup's body sprite takes the palette's black and sprite 9 is white.
        Assert.Equal((dream.cameras[0].currentPalette.blackColor, Color.white), (sprites[0].color, sprites[9].color));
        // The pup dying ends the dream within one frame.
        pup.Die();
        Host.Frames(1);
        Assert.Same(dream.storyGame, Host.Rw.processManager.currentMainLoop);
    }

    [Fact]
    public void InDreamFiveTheScavengerThrowsAFlareBombAtTheLizard()
    {
        // Cycle 23 gives dream five.
        var dream = Sleep(23);
        var room = dream.world.GetAbstractRoom("SB_A12");
        Host.Frames(41);
        // After 41 frames every exit of SB_A12, and A's link back to it, reads -1, closing the
        // room off.
        Assert.All(room.connections.Append(dream.world.GetAbstractRoom("A").connections[0]), c => Assert.Equal(-1, c));
        var scav = room.creatures.Single(c => c.creatureTemplate.type == CreatureTemplate.Type.Scavenger);
        var lizard = (Lizard)room.creatures.Single(c => c.creatureTemplate.type == CreatureTemplate.Type.BlackLizard).realizedCreature;
        Assert.Equal(scav, lizard.AI.preyTracker.prey.Single().critRep.representedCreature);

        // A light beam is added so the test can check that its sprite is drawn in the dream's
        // camera.
        var beam = new LightBeam();
        room.realizedRoom.AddObject(beam);
        // Moving the lizard 150 px to the scavenger's right is what sets off the throw checked
        // below.
        lizard.mainBodyChunk.pos = scav.realizedCreature.mainBodyChunk.pos + new Vector2(150f, 0f);
        Host.Frames(1);
        Assert.True(dream.cameras[0].spriteLeasers.Single(l => l.drawableObject == beam).sprites[0].isVisible);
        var bomb = room.realizedRoom.updateList.OfType<FlareBomb>().Single();
        Assert.Equal((Weapon.Mode.Thrown, scav.realizedCreature), (bomb.mode, bomb.thrownBy));
        // The player named darkness has a stun of 300 at this point, and the dream has already
        // returned to the story.
        Assert.Equal(300, Player(dream, "darkness").stun);
        Assert.Same(dream.storyGame, Host.Rw.processManager.currentMainLoop);
    }

    [Fact]
    public void InDreamFourTheBlackLizardsComeInAndHuntThePup()
    {
        // Cycle 20 gives dream four.
        var dream = Sleep(20);
        var room = dream.world.GetAbstractRoom("SB_I01");
        Host.Frames(1);
        var lizards = room.creatures.Where(c => c.creatureTemplate.type == CreatureTemplate.Type.BlackLizard).Select(c => (Lizard)c.realizedCreature).ToList();
        // One lizard per shortcut given to SB_I01, three in all, is realized in that room on the
        // first frame.
        Assert.Equal(3, lizards.Count(l => l?.room == room.realizedRoom));
        Host.Frames(250);
        // After 250 frames each lizard tracks the first player as its only prey.
        Assert.All(lizards, l => Assert.Same(dream.Players[0], l.AI.preyTracker.prey.Single().critRep.representedCreature));
    }

    [Fact]
    public void InDreamTwoAScavengerTakingThePearlPaysTheOutpost()
    {
        // Cycle 9 gives dream two. Red starts holding a pearl in grasp 0, with the pup on its back
        // and five scavengers in the room.
        var dream = Sleep(9);
        var red = Player(dream, "Red");
        var outpost = new ScavengerOutpost();
        red.room.AddObject(outpost);
        Host.Frames(1);
        var pearl = (DataPearl)red.grasps[0].grabbed;
        Assert.NotNull(red.slugOnBack.slugcat);
        Assert.Equal(5, red.room.updateList.OfType<Scavenger>().Count());
        red.ReleaseGrasp(0);
        // A new scavenger at (12, 17) grabs the released pearl. The outpost then records fees of
        // 10 and 100, and the first fee is the pearl.
        var scav = dream.Creature(CreatureTemplate.Type.Scavenger, red.room.abstractRoom.index, 12, 17).realizedCreature;
        scav.Grab(pearl, 0, 0, Creature.Grasp.Shareability.CanNotShare, 1f, true, false);
        Host.Frames(1);
        Assert.Equal(new[] { 10, 100 }, outpost.fees.Select(f => f.value));
        Assert.Same(pearl.abstractPhysicalObject, outpost.fees[0].item);
        // 221 frames later the dream has ended and the story game is back.
        Host.Frames(221);
        Assert.Same(dream.storyGame, Host.Rw.processManager.currentMainLoop);
    }
}
