/*
 * Changes two other mods' hooks so they behave differently during dream sessions, and shows a
 * warning on the main menu when the active Nutils version does not start with "1.1". OnModsInit
 * scans loaded BepInEx plugins by GUID and applies the matching fixer. Each fixer finds the other
 * mod's type by name; Type.GetType is called with throwOnError true, so it throws if that type
 * cannot be loaded.
 */
using Darkness.Dream;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;
using Nutils.hook;
using RWCustom;
using System;
using System.Reflection;
using UnityEngine;

namespace Darkness.Hooks
{
    internal static class ModFixer
    {
        public static class EmeraldsRemixFixer
        {
            /// <summary>
            /// Detours the other mod's static RainCycle constructor hook; the replacement receives
            /// that hook method as its first argument.
            /// </summary>
            public static void Fix()
            {
                var type = System.Type.GetType("EmeraldsTweaksRemix.WorldTweaks,EmeraldsTweaksRemix", true);
                new Hook(type.GetMethod("RainCycleConstructorHook", BindingFlags.Static | BindingFlags.Public),
                    typeof(EmeraldsRemixFixer).GetMethod("EmeraldsRemix_RainCycle_Fixer", BindingFlags.Static | BindingFlags.Public));
            }

            /// <summary>
            /// In a DreamGameSession the game's constructor runs directly and the other mod's logic
            /// is skipped; otherwise that mod's hook runs as usual.
            /// </summary>
            public static void EmeraldsRemix_RainCycle_Fixer(Action<On.RainCycle.orig_ctor, RainCycle, World, float> modFunc, On.RainCycle.orig_ctor orig, RainCycle self, World world, float minutes)
            {
                if (world.game.session is DreamGameSession)
                {
                    orig(self, world, minutes);
                }
                else
                    modFunc(orig, self, world, minutes);
            }
        }

        public static class UnshackledCoopFixer
        {
            /// <summary>
            /// Right after the call to Player.isNPC, pushes the player (argument 0) and ORs in a
            /// dream-session check, so dream-session players count as NPCs in that getter. IL match
            /// failures are logged rather than thrown.
            /// </summary>
            public static void Fix()
            {
                var type = System.Type.GetType("UnshackledCoop.UnshackledCoop,UnshackledCoop", true);
                new ILHook(type.GetMethod("Player_slugcatStats_get", BindingFlags.Static | BindingFlags.Public),
                    il =>
                    {
                        try
                        {
                            ILCursor c = new ILCursor(il);
                            c.GotoNext(MoveType.After, i => i.MatchCallOrCallvirt<Player>("get_isNPC"));
                            c.Emit(OpCodes.Ldarg_0);
                            c.EmitDelegate<Func<bool, Player, bool>>((re, player) => 
                                {
                                    return re || player?.abstractCreature?.world?.game?.session is DreamGameSession;
                                });
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    });
            }
        }

        private static void MainMenu_ctor(On.Menu.MainMenu.orig_ctor orig, Menu.MainMenu self, ProcessManager manager, bool showRegionSpecificBkg)
        {
            orig(self, manager, showRegionSpecificBkg);

            // Reset on every menu build, so the label appears only if the check below fails again.
            errorText = "";

            foreach (var mod in ModManager.ActiveMods)
            {
                // A version such as "1.0.5" sets the error, while "1.1.2" does not; the loop stops
                // at the first mismatch.
                if (mod.id == "nutils" && !mod.version.StartsWith("1.1"))
                {
                    errorText = "Darkness needs Nutils 1.1";
                    break;
                }
            }
            if (errorText != "")
            {
                // Anchored at its top-left and placed at the top-left corner of the screen, in
                // red.
                var label = new FLabel(Custom.GetDisplayFont(), "[Darkness] " + Custom.rainWorld.inGameTranslator.Translate(errorText));
                label.anchorX = 0f;
                label.anchorY = 1f;
                label.color = Color.red;
                label.scale = 1.10f;
                label.x = 0f;
                label.y = Custom.rainWorld.screenSize.y;
                self.container.AddChild(label);
            }
        }

        private static string errorText;

        public static void OnModsInit()
        {
            var plugins = UnityEngine.Object.FindObjectsOfType<BepInEx.BaseUnityPlugin>();

            foreach (var plugin in plugins)
            {
                if (plugin.Info.Metadata.GUID == "emeralds_features")
                {
                    EmeraldsRemixFixer.Fix();
                    Plugin.Log("Emeralds Remix Fixer apply");
                }
                if (plugin.Info.Metadata.GUID == "modmaker.unshackledcoop")
                {
                    UnshackledCoopFixer.Fix();
                    Plugin.Log("Unshackled Co-op Fixer apply");
                }
            }

            // Registered whether or not either plugin was found.
            On.Menu.MainMenu.ctor += MainMenu_ctor;
        }
    }
}
