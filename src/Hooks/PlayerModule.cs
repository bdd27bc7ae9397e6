/*
 * Per-player state for two held-key abilities, advanced by calling Update once per tick. The
 * module holds its Player only weakly, so Update and GetPlayer do nothing once the player is gone.
 * The brighten key starts a timed glow that drives light.Muti. Holding the crafting key for 80
 * ticks calls SpitUpCraftedObject, which consumes or makes a dark spear and shifts the karma shown
 * on the HUD.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Darkness.Objects;
using static MixedUIEx.OpKeyBinderEx;

namespace Darkness.Hooks
{
    public class PlayerModule
    {
        private readonly WeakReference<Player> playerRef;

        /// <summary>
        /// Offset added to saved karma on the HUD meter: +1 per spear consumed and -1 per spear
        /// made, in story sessions only.
        /// </summary>
        public int tmpKarma;
        public HologramLight light;

        public int craftCounter;
        public bool craftLock;

        public int brightenCounter;
        public bool brightPressed;

        public PlayerModule(Player player)
        {
            playerRef = new WeakReference<Player>(player);
        }

        public void Update()
        {
            if (!playerRef.TryGetTarget(out var player)) return;

            if (brightenCounter > 0)
            {
                brightenCounter--;
            }

            // Closes 3% of the remaining gap each tick, toward 1 while brightened and 0.4
            // otherwise.
            if (light != null) light.Muti = Mathf.Lerp(light.Muti, IsBrighten ? 1f : 0.4f, 0.03f);

            // brightPressed stays set until the key is released, so holding the key starts at most
            // one glow.
            if (Plugin.options.brightenKey[player.playerState.playerNumber].Value.GetKey() && !brightPressed)
            {
                brightPressed = true;
                if (brightenCounter == 0)
                {
                    // IsBrighten holds while the counter is above 400, which lasts 1200 ticks.
                    // Another 400 ticks must then pass before a press is accepted again.
                    brightenCounter = 1600;
                }
            }
            else if (!Plugin.options.brightenKey[player.playerState.playerNumber].Value.GetKey()) brightPressed = false;

            // Progress is copied into the player's swallowAndRegurgitateCounter. At 80 ticks the
            // craft fires, and craftLock blocks repeats while the key stays held.
            if (Plugin.options.craftingKey[player.playerState.playerNumber].Value.GetKey() && !craftLock && PlayerHooks.CanBeCrafted(player))
            {
                craftCounter++;
                player.swallowAndRegurgitateCounter = craftCounter;
                if (craftCounter == 80)
                {
                    SpitUpCraftedObject();
                    craftCounter = 0;
                    player.swallowAndRegurgitateCounter = 0;
                    craftLock = true;
                }
            }
            else if (!craftLock || !Plugin.options.craftingKey[player.playerState.playerNumber].Value.GetKey() || !PlayerHooks.CanBeCrafted(player))
            {
                // Reached when the key is up, crafting is invalid or nothing is locked. A lock is
                // therefore cleared only by releasing the key or by crafting becoming impossible.
                craftCounter = 0;
                craftLock = false;
            }
        }

        public Player GetPlayer()
        {
            if(playerRef.TryGetTarget(out var player)) return player;
            return null;
        }

        public void SpitUpCraftedObject()
        {
            var player = GetPlayer();
            if (player == null) return;

            if (player.grasps.Any(i => i?.grabbed is DarkSpear))
            {
                player.grasps.First(i => i?.grabbed is DarkSpear).grabbed.Destroy();
                player.ReleaseGrasp(player.grasps.IndexOf(player.grasps.First(i => i?.grabbed is DarkSpear)));
                if (player.room.game.IsStorySession)
                {
                    tmpKarma++;
                    player.room.game.cameras[0].hud.karmaMeter.scavDroppedTimer = 40;
                    // Shown karma is saved karma plus tmpKarma, paired with the saved cap; the
                    // save data itself is not changed here.
                    player.room.game.cameras[0].hud.karmaMeter.displayKarma = new RWCustom.IntVector2(tmpKarma + player.abstractCreature.world.game.GetStorySession.saveState.deathPersistentSaveData.karma, player.abstractCreature.world.game.GetStorySession.saveState.deathPersistentSaveData.karmaCap);
                    player.room.game.cameras[0].hud.karmaMeter.karmaSprite.element = Futile.atlasManager.GetElementWithName(HUD.KarmaMeter.KarmaSymbolSprite(true, player.room.game.cameras[0].hud.karmaMeter.displayKarma));
                }
            }
            else
            {
                var spear = new AbstractSpear(player.room.world, null, player.abstractCreature.pos, player.room.game.GetNewID(), false);
                SpearHook.SetDarkForSpear(spear);
                if (player.room.game.IsStorySession)
                {
                    tmpKarma--;
                    player.room.game.cameras[0].hud.karmaMeter.scavDroppedTimer = 40;
                    player.room.game.cameras[0].hud.karmaMeter.displayKarma = new RWCustom.IntVector2(tmpKarma + player.abstractCreature.world.game.GetStorySession.saveState.deathPersistentSaveData.karma, player.abstractCreature.world.game.GetStorySession.saveState.deathPersistentSaveData.karmaCap);
                    player.room.game.cameras[0].hud.karmaMeter.karmaSprite.element = Futile.atlasManager.GetElementWithName(HUD.KarmaMeter.KarmaSymbolSprite(true, player.room.game.cameras[0].hud.karmaMeter.displayKarma));
                }
                player.room.abstractRoom.AddEntity(spear);

                spear.RealizeInRoom();

                // With both hands full, FreeHand gives -1 and the spear stays in the room.
                if (player.FreeHand() != -1)
                {
                    player.SlugcatGrab(spear.realizedObject, player.FreeHand());
                }
            }
        }

        public bool IsBrighten => brightenCounter > 400;
    }
}
