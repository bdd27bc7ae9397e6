/*
 * Hooks the game's cameras, rooms, sounds and sessions so that a Dark slugcat game hides the level
 * graphics and draws a growing light sprite at the source of loud noises. OnModsInit registers
 * every hook. The palette hooks force palette 10 and overwrite the palette texture from darkPal,
 * which RoomCamera_ctor loads and RoomCamera_ChangeRoom recolors. Sounds, in-game noises, moving
 * creatures and room entry all feed NoiseLight.CreateNoiseLight. It keeps one NoiseLight per
 * source object in noiseLightTables and creates or refreshes it according to noise strength. Dream
 * sessions, pups and new story sessions get small rule changes through the remaining hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BepInEx;
using System.Reflection;
using MonoMod.Cil;
using System.Security.Permissions;
using Mono.Cecil.Cil;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;
using MoreSlugcats;
using Noise;
using HUD;
using Darkness.Hooks;
using Random = UnityEngine.Random;
using Darkness.Objects;
using System.Runtime.InteropServices;
using Nutils.hook;

namespace Darkness.Hooks
{
    internal static class SessionHooks
    {
        /// <summary>
        /// Call this only once: each += adds another handler, so a second call would run every hook
        /// twice.
        /// </summary>
        public static void OnModsInit()
        {
            On.RoomCamera.ctor += RoomCamera_ctor;
            On.RoomCamera.ChangeRoom += RoomCamera_ChangeRoom;
            On.Room.Loaded += Room_Loaded;
            On.RoomCamera.Update += RoomCamera_Update;

            On.RoomCamera.ApplyPalette += RoomCamera_ApplyPalette;
            On.RoomCamera.ChangeBothPalettes += RoomCamera_ChangeBothPalettes;
            On.RoomCamera.ChangeFadePalette += RoomCamera_ChangeFadePalette;
            On.RoomCamera.ChangeMainPalette += RoomCamera_ChangeMainPalette;

            On.RoomCamera.ChangeCameraToPlayer += RoomCamera_ChangeCameraToPlayer;


            On.Room.InGameNoise += Room_InGameNoise;
            On.Room.PlaySound_SoundID_BodyChunk_bool_float_float_bool += Room_PlaySound_SoundID_BodyChunk_bool_float_float_bool;
            On.Room.PlaySound_SoundID_Vector2_float_float += Room_PlaySound_SoundID_Vector2_float_float;
            On.Creature.Update += Creature_Update;

            #region Other

            On.StoryGameSession.ctor += StoryGameSession_ctor;
            On.Player.NPCStats.ctor += NPCStats_ctor;
            On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;
            On.RoomCamera.DrawUpdate += RoomCamera_DrawUpdate;
            IL.Menu.IntroRoll.ctor += IntroRoll_ctor;
            #endregion

            // KarmaCap is a property getter, so it is detoured through reflection. The lookup
            // needs Player_KarmaCap_get to stay public static, with that exact name and a
            // signature matching orig_KarmaCap.
            new Hook(
                typeof(Player).GetProperty("KarmaCap", BindingFlags.Public | BindingFlags.Instance).GetGetMethod(),
                typeof(SessionHooks).GetMethod("Player_KarmaCap_get", BindingFlags.Public | BindingFlags.Static)
            );
            Plugin.Log("SessionHook inited!");
        }

        private static void IntroRoll_ctor(ILContext il)
        {
            try
            {
                var c = new ILCursor(il);
                // Positions the cursor after the store of the "saint" entry. If the pattern is
                // missing, GotoNext throws, the exception is logged and nothing is emitted.
                c.GotoNext(MoveType.After,
                    i => i.MatchLdstr("saint"),
                    i => i.MatchStelemRef()
                );
                // Takes the string array on the evaluation stack at this point and returns a copy
                // one slot longer, with "darkness" as its last entry.
                c.EmitDelegate<Func<string[], string[]>>(array =>
                {
                    Array.Resize(ref array, array.Length + 1);
                    array[array.Length - 1] = "darkness";
                    return array;
                });

            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Room_PlaySound_SoundID_Vector2_float_float(On.Room.orig_PlaySound_SoundID_Vector2_float_float orig, Room self, SoundID soundId, Vector2 pos, float vol, float pitch)
        {
            orig(self, soundId, pos, vol, pitch);

            // Objects within 50 units per unit of volume can count as the sound's source. r then
            // shrinks to each match's distance, so only nearer candidates can replace it.
            var r = 50 * vol;

            PhysicalObject source = null;
            Creature sourceC = null;


            if (self.abstractRoom?.entities == null) return;

            // Creatures are visited first; once one has been found, only closer creatures can
            // replace it, so creatures win over nearer objects.
            foreach (var i in self.abstractRoom.entities.Select(i => i as AbstractPhysicalObject).OrderBy(i => i?.realizedObject is not Creature))
            {

                if (i?.realizedObject?.firstChunk == null) continue;
                if (sourceC != null && i.realizedObject is not Creature) continue;

                if (Custom.DistLess(pos, i.realizedObject.firstChunk.pos, r))
                {
                    r = (pos - i.realizedObject.firstChunk.pos).magnitude;
                    source = i.realizedObject;
                    if (i.realizedObject is Creature creature) sourceC = creature;
                }
            }

            if (source != null)
            {
                // Strength is 90 per unit of volume. At volume 1 that gives 90, enough to refresh
                // an existing light (80) but not to create one (140), which needs a volume of
                // about 1.56.
                NoiseLight.CreateNoiseLight(self, new InGameNoise(pos, 180 * vol * 0.5f, source, 0));
            }
        }

        private static void RoomCamera_DrawUpdate(On.RoomCamera.orig_DrawUpdate orig, RoomCamera self, float timeStacker, float timeSpeed)
        {
            orig(self, timeStacker, timeSpeed);

            // While a Dark player is followed, the level and background are hidden every frame.
            // attemptSetVisible records this, so they are shown again once, on the first frame
            // after following switches away.
            if (self.followAbstractCreature?.state is PlayerState state && state.slugcatCharacter == Plugin.Dark)
            {
                self.levelGraphic.isVisible = false;
                self.backgroundGraphic.isVisible = false;
                attemptSetVisible = true;
            }
            else if (attemptSetVisible)
            {
                self.levelGraphic.isVisible = true;
                self.backgroundGraphic.isVisible = true;
                attemptSetVisible = false;
            }
        }

        private static ChunkSoundEmitter Room_PlaySound_SoundID_BodyChunk_bool_float_float_bool(On.Room.orig_PlaySound_SoundID_BodyChunk_bool_float_float_bool orig, Room self, SoundID soundId, BodyChunk chunk, bool loop, float vol, float pitch, bool randomStartPosition)
        {
            // Runs before orig, with the chunk's owner as source and the same 90-per-volume
            // strength as the positional overload.
            NoiseLight.CreateNoiseLight(self, new InGameNoise(chunk.pos, 180 * vol * 0.5f, chunk.owner, 0));
            return orig(self, soundId, chunk, loop, vol, pitch, randomStartPosition);
        }

        private static void Creature_Update(On.Creature.orig_Update orig, Creature self, bool eu)
        {
            orig(self, eu);

            // Only creatures moving faster than 1 make noise. Strength is moveRad times a factor
            // running from 0.25 at speed 1 to 0.35 at speed 10, times total mass. With moveRad
            // 400, a mass-1 creature at speed 10 gives 140 and can create a light.
            if (self.room != null && self.mainBodyChunk.vel.magnitude > 1f) NoiseLight.CreateNoiseLight(self.room, new InGameNoise(self.mainBodyChunk.pos, Plugin.options.moveRad.Value * RWCustom.Custom.LerpMap(self.mainBodyChunk.vel.magnitude, 1f, 10, 0.25f, 0.35f) * self.TotalMass, self, 0));
        }

        private static void Room_InGameNoise(On.Room.orig_InGameNoise orig, Room self, InGameNoise noise)
        {
            orig(self, noise);

            // Every game noise becomes a light candidate only while at least one realized player
            // is the Dark slugcat.
            if (self.game.Players.Any(i =>
            {
                if (i.realizedCreature is Player player && player.slugcatStats.name == Plugin.Dark)
                {
                    return true;
                }
                return false;
            })) NoiseLight.CreateNoiseLight(self, noise);
        }

        private static void RoomCamera_ChangeMainPalette(On.RoomCamera.orig_ChangeMainPalette orig, global::RoomCamera self, int palA)
        {
            // Story sessions that follow a Dark player always get palette 10, whatever the room
            // asks for; the fade and both-palettes hooks below apply the same override.
            if (self.game.IsStorySession && self.followAbstractCreature?.realizedCreature is Player && self.followAbstractCreature.realizedCreature is Player player
                && player.slugcatStats.name == Plugin.Dark)
            {
                palA = 10;
            }
            orig(self, palA);
        }

        private static void RoomCamera_ChangeFadePalette(On.RoomCamera.orig_ChangeFadePalette orig, global::RoomCamera self, int palB, float blend)
        {
            if (self.game.IsStorySession && self.followAbstractCreature?.realizedCreature is Player && self.followAbstractCreature.realizedCreature is Player player
                && player.slugcatStats.name == Plugin.Dark)
            {
                palB = 10;
            }
            orig(self, palB, blend);
        }

        private static void RoomCamera_ChangeBothPalettes(On.RoomCamera.orig_ChangeBothPalettes orig, global::RoomCamera self, int palA, int palB, float blend)
        {
            if (self.game.IsStorySession && self.followAbstractCreature?.realizedCreature is Player && self.followAbstractCreature.realizedCreature is Player player
                && player.slugcatStats.name == Plugin.Dark)
            {
                palA = 10;
                palB = 10;
            }
            orig(self, palA, palB, blend);
        }

        /// <summary>
        /// Holds palette 10 as loaded in RoomCamera_ctor, recolored with each room's effect colors
        /// in RoomCamera_ChangeRoom. RoomCamera_ApplyPalette reads rows 0 to 15 of it.
        /// </summary>
        public static UnityEngine.Texture2D darkPal;

        private static void RoomCamera_ApplyPalette(On.RoomCamera.orig_ApplyPalette orig, global::RoomCamera self)
        {
            orig(self);
            if ((self.game.IsStorySession && self.followAbstractCreature?.realizedCreature is Player player
                && player.slugcatStats.name == Plugin.Dark) ||
                (self.game.IsArenaSession && self.game.Players.Any(i =>
                    (i.realizedCreature as Player)?.slugcatStats.name == Plugin.Dark))
                ) 
                for (int x = 0; x < 32; x++)
                {
                    for (int y = 8; y < 16; y++)
                    {
                        // Rows 0 to 7 of the camera palette are rewritten from darkPal, blending
                        // row y toward row y-8 by fadeCoord.y (0 gives the upper rows, 1 the
                        // lower). The outer Lerp has weight 0, so the camera's previous pixel is
                        // not kept.
                        self.paletteTexture.SetPixel(x, y - 8, Color.Lerp(Color.Lerp(darkPal.GetPixel(x, y), darkPal.GetPixel(x, y - 8), self.fadeCoord.y), self.paletteTexture.GetPixel(x, y - 8), 0f));
                    }
                }


            // Uploads the texture on every call, whether or not it was rewritten.
            self.paletteTexture.Apply(false);
        }

        private static void RoomCamera_Update(On.RoomCamera.orig_Update orig, global::RoomCamera self)
        {
            orig(self);

            // isDirty starts true and is only cleared here. ApplyFade is therefore forced at most
            // once, on the first camera update that has a session, and only if a Dark player is
            // present then.
            if (isDirty && self.game.session != null)
            {

                if (self.game.session.Players.Any(i => (i.realizedCreature as Player)?.slugcatStats.name == Plugin.Dark)) self.ApplyFade();
                isDirty = false;
            }
        }

        private static bool attemptSetVisible;

        private static void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            orig(self, sLeaser, rCam, timeStacker, camPos);

            // In a DarknessDreamSession, every sprite of a pup player is drawn in the palette's
            // black except sprite 9, which is made white.
            if (self.player.playerState is not null) if (self.player.playerState.isPup && self.player?.room?.game?.session is Darkness.Dream.DarknessDreamSession)
                {
                    foreach (var s in sLeaser.sprites)
                        s.color = rCam.currentPalette.blackColor;
                    sLeaser.sprites[9].color = Color.white;
                }
        }

        private static void NPCStats_ctor(On.Player.NPCStats.orig_ctor orig, Player.NPCStats self, Player player)
        {
            orig(self, player);
            // Pups whose ID has altSeed -10 get these NPC stats: flagged Dark, with hue and
            // saturation 0 and lightness 1.
            if (player.abstractCreature.ID.altSeed == -10)
            {
                self.Dark = true;
                self.H = 0f;
                self.S = 0f;
                self.L = 1f;
            }
        }

        public static int Player_KarmaCap_get(orig_KarmaCap orig, Player self)
        {
            if (self?.room?.game?.session is Dream.DarknessDreamSession session)
            {
                // In dream 3 of a DarknessDreamSession, pups have a karma cap of 0 and all other
                // players 9. Every other case falls through to the game's getter.
                if (session.dreamIndex == 3 && self.playerState.isPup) return 0;
                if (session.dreamIndex == 3) return 9;
            }
            return orig(self);
        }

        private static void Room_Loaded(On.Room.orig_Loaded orig, global::Room self)
        {
            if (self.game?.session?.characterStats?.name == Plugin.Dark && self.game.session is not DreamGameSession)
            {
                // Runs before orig, so the original Loaded already sees the list without these two
                // sky view effects. RemoveAll edits the room settings in place.
                self.roomSettings.effects.RemoveAll(i => i.type == global::RoomSettings.RoomEffect.Type.AboveCloudsView || i.type == RoomSettings.RoomEffect.Type.RoofTopView);

            }


            orig(self);
        }

        /// <summary>
        /// Signature of the original KarmaCap getter, with the Player instance passed explicitly,
        /// as the Hook above needs for its orig parameter.
        /// </summary>
        public delegate int orig_KarmaCap(Player player);

        private static void RoomCamera_ChangeRoom(On.RoomCamera.orig_ChangeRoom orig, global::RoomCamera self, global::Room newRoom, int cameraPosition)
        {
            orig(self, newRoom, cameraPosition);

            if (Plugin.DevEnabled) Plugin.Log(string.Format("Now Count : {0}", Futile.instance.GetComponentsInChildren<Transform>(true).Length - 1));
            // Recolors darkPal with the new room's effect colors, which the next ApplyPalette
            // copies into the camera palette.
            self.ApplyEffectColorsToPaletteTexture(ref darkPal, newRoom.roomSettings.EffectColorA, newRoom.roomSettings.EffectColorB);

            // Strength -1 skips CreateNoiseLight's strength and camera-room checks, so every
            // realized creature in the entered room gets a light at once.
            foreach (var creature in newRoom.abstractRoom.creatures.Select(i => i.realizedCreature).Where(i => i != null)) NoiseLight.CreateNoiseLight(newRoom, new InGameNoise(creature.mainBodyChunk.pos, -1, creature, -1));
        }

        private static void RoomCamera_ctor(On.RoomCamera.orig_ctor orig, global::RoomCamera self, global::RainWorldGame game, int cameraNumber)
        {
            self.LoadPalette(10, ref darkPal);
            orig(self, game, cameraNumber);
        }

        private static void RoomCamera_ChangeCameraToPlayer(On.RoomCamera.orig_ChangeCameraToPlayer orig, global::RoomCamera self, global::AbstractCreature cameraTarget)
        {
            var lastIsDark = self.followAbstractCreature?.realizedCreature is Player followPlayer && followPlayer.slugcatStats.name == Plugin.Dark;
            orig(self, cameraTarget);
            var nowIsDark = cameraTarget?.realizedCreature is Player player && player.slugcatStats.name == Plugin.Dark;
            // When following switches between a Dark and a non-Dark player, the room's palettes
            // are requested again so the palette hooks apply or drop palette 10. The level and
            // background are also hidden or shown to match.
            if (nowIsDark != lastIsDark)
            {
                // Without a fade palette, the blend is zeroed and only the main palette is set.
                // Otherwise the fade amount for the current camera position is used.
                if (self.room.roomSettings.fadePalette == null)
                {
                    self.paletteBlend = 0f;
                    self.ChangeMainPalette(self.room.roomSettings.Palette);
                }
                else
                {
                    self.ChangeBothPalettes(self.room.roomSettings.Palette, self.room.roomSettings.fadePalette.palette, self.room.roomSettings.fadePalette.fades[self.currentCameraPosition]);
                }
                self.backgroundGraphic.isVisible = !nowIsDark;
                self.levelGraphic.isVisible = !nowIsDark;
            }
        }

        private static void StoryGameSession_ctor(On.StoryGameSession.orig_ctor orig, StoryGameSession self, SlugcatStats.Name saveStateNumber, global::RainWorldGame game)
        {
            orig(self, saveStateNumber, game);
            if (self.characterStats.name == Plugin.Dark)
            {
                // Dark campaigns start with the CC and UW ghost entries set to 2. A karma cap of 4
                // is raised to 7, and other caps are left alone.
                self.saveState.deathPersistentSaveData.ghostsTalkedTo[GhostWorldPresence.GhostID.CC] = 2;
                self.saveState.deathPersistentSaveData.ghostsTalkedTo[GhostWorldPresence.GhostID.UW] = 2;
                if (self.saveState.deathPersistentSaveData.karmaCap == 4) self.saveState.deathPersistentSaveData.karmaCap = 7;
            }
        }

        /// <summary>
        /// Maps each source object to its one NoiseLight. Keys are weak, so an entry goes when its
        /// source is collected; NoiseLight.Destroy removes entries earlier.
        /// </summary>
        public static ConditionalWeakTable<PhysicalObject, NoiseLight> noiseLightTables = new();

        public static int lightCount = 0;

        private static float lightTimer = 0;
        /// <summary>
        /// Cleared by the first RoomCamera_Update that has a session.
        /// </summary>
        private static bool isDirty = true;

        /// <summary>
        /// A cosmetic sprite that follows one source object, grows with the loudest noise seen and
        /// shrinks as counter runs down. Only CreateNoiseLight builds it, adding it to
        /// noiseLightTables and to the room. It destroys itself when the source is collected,
        /// leaves the room, or the room is no longer camera 0's.
        /// </summary>
        public class NoiseLight : CosmeticSprite
        {
            /// <summary>
            /// Highest noise strength seen. It never decreases, so every Refresh restores counter
            /// from that peak.
            /// </summary>
            private float strength = 0;

            private readonly WeakReference<PhysicalObject> sourceRef;
            private int counter;
            private float nowRad = 0;
            public Color CreateColor(Color color)
            {
                // Colors with grayscale under 0.15 are moved 15% toward white.
                if (color.grayscale < 0.15f) color = Color.Lerp(color, new Color(1f, 1f, 1f), 0.15f);
                return color;
            }
            private NoiseLight(Room room, InGameNoise noise)
            {
                if (Plugin.DevEnabled) Plugin.Log(string.Format("Create For {0}, Now Count : {1}", noise.sourceObject.GetType(), Futile.instance.GetComponentsInChildren<Transform>(true).Length - 1));
                this.room = room;
                sourceRef = new WeakReference<PhysicalObject>(noise.sourceObject);
                Refresh(noise);
            }

            public static NoiseLight CreateNoiseLight(Room room, InGameNoise noise)
            {
                // Rejects sourceless, weak (under 80) or off-camera noises, unless the strength is
                // exactly -1, the room-entry value RoomCamera_ChangeRoom passes.
                if ((noise.sourceObject == null || noise.strength < 80f || room != room.game.cameras[0].room) && noise.strength != -1) return null;

                if (!noiseLightTables.TryGetValue(noise.sourceObject, out var noiseLight))
                {
                    // Creating a light needs strength 140, or -1 for a creature in a room the camera
                    // enters, but an existing one is refreshed by anything from 80.
                    if (noise.strength >= 140 || noise.strength == -1)
                    {
                        noiseLight = new NoiseLight(room, noise);
                        noiseLightTables.Add(noise.sourceObject, noiseLight);
                        room.AddObject(noiseLight);
                        return noiseLight;
                    }
                    else return null;
                }
                else
                {
                    noiseLight.Refresh(noise);
                    return noiseLight;
                }
            }

            public void Refresh(InGameNoise noise)
            {
                strength = Mathf.Max(strength, noise.strength);
                // Counter is a fifth of the peak strength, capped at 300: 140 gives 28, and 1500
                // or more gives 300. Update takes one off per tick.
                counter = Mathf.Min((int)(strength / 5f), 300);
            }

            public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam)
            {
                base.InitiateSprites(sLeaser, rCam);

                sLeaser.sprites = new FSprite[1];

                sLeaser.sprites[0] = new FSprite("Futile_White", true)
                { shader = rCam.game.rainWorld.Shaders["DarknessNoiseGridBase"] };
                sLeaser.sprites[0].color = new Color(0.5f, 0.5f, 1f, 1f);
                // The initial color is replaced on the first DrawSprites.
                AddToContainer(sLeaser, rCam, rCam.ReturnFContainer("Water"));

            }

            public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos)
            {
                // A collected source or pending deletion removes the sprite and marks the light
                // for deletion without drawing.
                if (!sourceRef.TryGetTarget(out var source) || this.slatedForDeletetion == true)
                {
                    sLeaser.RemoveAllSpritesFromContainer();
                    this.slatedForDeletetion = true;
                    return;
                }

                base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
                // Drawn only for cameras following a Dark player.
                sLeaser.sprites[0].isVisible = rCam.followAbstractCreature?.realizedCreature is Player player
                && player.slugcatStats.name == Plugin.Dark;
                // Above 40, the target radius runs from 300 to 670 as counter goes from 40 to 240,
                // so counter 140 gives 485. At 40 or below it runs from 0 to 300 over counter 0 to
                // 100, so 40 gives 120, a jump of about 180 at the boundary. nowRad eases toward
                // the target by deltaTime times 8 per frame.
                if (counter > 40)
                {
                    nowRad = Mathf.Lerp(nowRad, Custom.LerpMap(counter + timeStacker - 40, 0, 200, 0, 370) + 300, Time.deltaTime * 0.2f * 40);
                }
                else
                {
                    nowRad = Mathf.Lerp(nowRad, Custom.LerpMap(counter + timeStacker, 0, 100, 0, 300), Time.deltaTime * 0.2f * 40);
                }

                // With colorFollowCreature on, creature sources use their shortcut color, passed
                // through CreateColor. Non-creature sources, or any source with the option off,
                // use edgeColor.
                sLeaser.sprites[0].color = Plugin.options.colorFollowCreature.Value && source is Creature sourceCreature ? CreateColor(sourceCreature.ShortCutColor()) : Plugin.options.edgeColor.Value;
                sLeaser.sprites[0].width = nowRad;
                sLeaser.sprites[0].height = nowRad;
                sLeaser.sprites[0].SetPosition(source.firstChunk.pos - camPos);
            }

            public override void Update(bool eu)
            {
                if (!sourceRef.TryGetTarget(out var source))
                {
                    Destroy();
                    return;
                }
                // Also destroyed once its source leaves this room or camera 0 moves to another
                // room.
                if (room != source.room || room != room.game.cameras[0].room) Destroy();
                counter--;

                base.Update(eu);
            }

            public override void Destroy()
            {
                base.Destroy();
                if (sourceRef.TryGetTarget(out var source))
                {
                    if (Plugin.DevEnabled) Plugin.Log(string.Format("Delete Noise for {0}", source.GetType()));
                    // Removing the entry lets the next loud noise from the same source create a
                    // fresh light.
                    if (noiseLightTables.TryGetValue(source, out var _)) noiseLightTables.Remove(source);
                }
                else
                {
                    if (Plugin.DevEnabled) Plugin.Log("Delete Noise Because Of Null Source");
                }
            }
        }
    }
}
