// Stand-in for the Emeralds Tweaks Remix mod: a plug-in whose rain cycle hook makes cycles twice as long.
using BepInEx;

namespace EmeraldsTweaksRemix
{
    [BepInPlugin("emeralds_features", "Emeralds Tweaks Remix", "1.0.0")]
    public class EmeraldsTweaksRemix : BaseUnityPlugin
    {
        private void OnEnable() => On.RainCycle.ctor += WorldTweaks.RainCycleConstructorHook;
    }

    public static class WorldTweaks
    {
        public static void RainCycleConstructorHook(On.RainCycle.orig_ctor orig, RainCycle self, World world, float minutes) => orig(self, world, minutes * 2f);
    }
}
