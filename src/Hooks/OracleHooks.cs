using Noise;

namespace Darkness.Hooks
{
    /// <summary>
    /// An oracle is no creature and may make no sound, so it keeps a noise light while a Dark player
    /// is followed in its room.
    /// </summary>
    internal static class OracleHooks
    {
        public static void OnModsInit()
        {
            On.Oracle.Update += Oracle_Update;
            Plugin.Log("Oracle Hook inited!");
        }

        private static void Oracle_Update(On.Oracle.orig_Update orig, Oracle self, bool eu)
        {
            orig(self, eu);
            if (self.room != null && self.room == self.room.game.cameras[0].room &&
                self.room.game.cameras[0].followAbstractCreature?.realizedCreature is Player player && player.slugcatStats.name == Plugin.Dark)
                SessionHooks.NoiseLight.CreateNoiseLight(self.room, new InGameNoise(self.firstChunk.pos, Plugin.options.moveRad.Value, self, 0));
        }
    }
}
