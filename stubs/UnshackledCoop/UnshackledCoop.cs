// Stand-in for the Unshackled Co-op mod: a plug-in that gives each player who isn't an NPC its own slugcat's stats.
using System;
using BepInEx;
using MonoMod.RuntimeDetour;

namespace UnshackledCoop
{
    [BepInPlugin("modmaker.unshackledcoop", "Unshackled Co-op", "1.0.0")]
    public class UnshackledCoop : BaseUnityPlugin
    {
        private void OnEnable() => new Hook(typeof(Player).GetProperty("slugcatStats").GetGetMethod(),
            (Func<Func<Player, SlugcatStats>, Player, SlugcatStats>)((orig, self) => Player_slugcatStats_get(self) ?? orig(self)));

        // Null leaves the player to the game.
        public static SlugcatStats Player_slugcatStats_get(Player self)
        {
            if (self.isNPC) return null;
            return new SlugcatStats(self.playerState.slugcatCharacter, false);
        }
    }
}
