/*
 * After the game's own graphics update, a player with a PlayerModule gets one HologramLight, made
 * on first need and kept in the module. When the player has moved rooms, the same light is taken
 * out of its old room and added to the new one.
 */
using Darkness.Objects;

namespace Darkness.Hooks
{
    /// <summary>
    /// Keeps a Dark player's light in the player's room while "Light around cat" is on.
    /// </summary>
    internal static class PlayerGraphicsHooks
    {
        public static void OnModsInit()
        {
            On.PlayerGraphics.Update += PlayerGraphics_Update;
            Plugin.Log("PlayerGraphics Hook inited!");
        }

        private static void PlayerGraphics_Update(On.PlayerGraphics.orig_Update orig, PlayerGraphics self)
        {
            orig(self);
            // PlayerHooks only makes a module for a Dark player, so other players return here, as
            // does a player with no room.
            if (!Plugin.options.enableLight.Value || self.player.room == null || !PlayerHooks.TryGetModule(self.player, out var module)) return;

            if (module.light == null)
            {
                module.light = new HologramLight(self.player);
                self.player.room.AddObject(module.light);
            }
            else if (module.light.room != self.player.room)
            {
                module.light.RemoveFromRoom();
                self.player.room.AddObject(module.light);
            }
        }
    }
}
