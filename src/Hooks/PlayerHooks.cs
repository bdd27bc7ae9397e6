using System.Linq;
using System.Runtime.CompilerServices;
using Darkness.Objects;

namespace Darkness.Hooks
{
    /// <summary>
    /// Gives every Dark player its PlayerModule and updates it with the player.
    /// </summary>
    internal static class PlayerHooks
    {
        private static readonly ConditionalWeakTable<Player, PlayerModule> modules = new();

        public static void OnModsInit()
        {
            On.Player.ctor += Player_ctor;
            On.Player.Update += Player_Update;
            Plugin.Log("Player Hook inited!");
        }

        private static void Player_ctor(On.Player.orig_ctor orig, Player self, AbstractCreature abstractCreature, World world)
        {
            orig(self, abstractCreature, world);
            if (self.slugcatStats.name == Plugin.Dark) modules.Add(self, new PlayerModule(self));
        }

        private static void Player_Update(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig(self, eu);
            if (modules.TryGetValue(self, out var module)) module.Update();
        }

        public static bool TryGetModule(Player player, out PlayerModule module) => modules.TryGetValue(player, out module);

        /// <summary>
        /// In a story the karma the meter will show must stay within 0 to the cap, as the meter has
        /// no sprite outside it: absorbing a dark spear shows one more, crafting one less.
        /// </summary>
        public static bool CanBeCrafted(Player player)
        {
            if (player.dead || player.room == null) return false;
            if (!player.room.game.IsStorySession || !modules.TryGetValue(player, out var module)) return true;
            var save = player.room.game.GetStorySession.saveState.deathPersistentSaveData;
            int shown = save.karma + module.tmpKarma;
            return player.grasps.Any(i => i?.grabbed is DarkSpear) ? shown < save.karmaCap : shown > 0;
        }
    }
}
