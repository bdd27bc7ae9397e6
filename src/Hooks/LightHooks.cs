/*
 * Hides or dims light-emitting visuals whenever the first camera follows a realized player whose
 * slugcat name equals Plugin.Dark. OnModsInit registers On hooks that run the game's original
 * method first and then zero light radii and alpha or hide glow sprites; several of them also
 * leave DarknessDreamSession sessions untouched. Each RoomCamera.SpriteLeaser created while
 * enableDark is on, other than player graphics, gets a SpriteLeaserEx in a weak table. Its
 * per-frame Update darkens bright colours and swaps listed shaders while dark, saving the
 * originals, and restores and forgets them on the first frame that is not dark.
 */
using MonoMod.RuntimeDetour;
using RWCustom;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Darkness.Hooks
{
    internal static class LightHooks
    {
        /// <summary>
        /// Call once during mod init; each += adds another hook, so calling it again would run
        /// every handler twice.
        /// </summary>
        public static void OnModsInit()
        {
            On.Lantern.DrawSprites += Lantern_DrawSprites;
            On.Lantern.Update += Lantern_Update;

            On.MouseGraphics.Update += MouseGraphics_Update;

            On.LightSource.Update += LightSource_Update;

            On.LightBeam.DrawSprites += LightBeam_DrawSprites;

            On.MoreSlugcats.GlowWeed.Update += GlowWeed_Update;

            On.FlareBomb.Update += FlareBomb_Update;
            On.FlareBomb.DrawSprites += FlareBomb_DrawSprites;

            On.RoomCamera.SpriteLeaser.ctor += SpriteLeaser_ctor;
            On.RoomCamera.SpriteLeaser.Update += SpriteLeaser_Update;

            On.ShortcutGraphics.Draw += ShortcutGraphics_Draw;

            Plugin.Log("Light Hook inited!");
        }


        /// <summary>
        /// Weakly keyed by leaser, so an entry goes away with its SpriteLeaser; entries are added
        /// only in SpriteLeaser_ctor and read only in SpriteLeaser_Update.
        /// </summary>
        private static readonly ConditionalWeakTable<RoomCamera.SpriteLeaser, SpriteLeaserEx> modules = new();
        #region On.RoomCamera.SpriteLeaser
        /// <summary>
        /// Shortcut sprites whose scale is exactly 20 are hidden while the camera follows the dark
        /// slugcat and shown otherwise, including when the followed creature's state is not a
        /// PlayerState.
        /// </summary>
        private static void ShortcutGraphics_Draw(On.ShortcutGraphics.orig_Draw orig, ShortcutGraphics self, float timeStacker, Vector2 camPos)
        {
            orig(self, timeStacker, camPos);
            if (self.sprites == null) return;

            foreach (var kv in self.sprites)
            {
                if (kv.Value != null && kv.Value.scale == 20)
                {
                    var sprite = kv.Value;

                    var cam = self?.camera;
                    var creature = cam?.followAbstractCreature;
                    var state = creature?.state as PlayerState;

                    // Visibility is rewritten on every draw, so switching away from the dark
                    // slugcat shows these sprites again on the next frame.
                    sprite.isVisible = state == null || state.slugcatCharacter != Plugin.Dark;
                }
            }
        }

        /// <summary>
        /// Runs after the original update, so the module's colour and shader overrides are applied
        /// on top of whatever that update produced this frame.
        /// </summary>
        private static void SpriteLeaser_Update(On.RoomCamera.SpriteLeaser.orig_Update orig, RoomCamera.SpriteLeaser self, float timeStacker, RoomCamera rCam, Vector2 camPos)
        {
            orig(self, timeStacker, rCam, camPos);
            if (modules.TryGetValue(self, out var leaserEx))
            {
                leaserEx.Update(timeStacker, rCam, camPos);
            }
        }

        /// <summary>
        /// enableDark is read only here, so a leaser built while the option is off never gets a
        /// module, even if the option is switched on later. Player graphics are skipped so the
        /// player's own sprites keep their colours.
        /// </summary>
        private static void SpriteLeaser_ctor(On.RoomCamera.SpriteLeaser.orig_ctor orig, RoomCamera.SpriteLeaser self, IDrawable obj, RoomCamera rCam)
        {
            orig(self, obj, rCam);

            if (!modules.TryGetValue(self, out _))
            {
                if (Plugin.options.enableDark.Value)
                {
                    if (obj is PlayerGraphics)
                        return;

                    modules.Add(self, new SpriteLeaserEx(self));
                }
            }
        }

        /// <summary>
        /// Sum of the RGB channels; for example (0.05, 0.03, 0.01) gives 0.09, below the 0.1
        /// threshold SpriteLeaserEx uses, so such a colour is left as it is.
        /// </summary>
        public static float ColorValue(Color color) => color.r + color.g + color.b;

        /// <summary>
        /// Per-leaser state: outer keys in allColors and replaceShaders are sprite indices, and
        /// inner colour keys are vertex indices, with 0 used for plain sprites.
        /// </summary>
        public class SpriteLeaserEx
        {
            /// <summary>
            /// Held weakly; Update returns without doing anything once the leaser has been
            /// collected.
            /// </summary>
            private WeakReference<RoomCamera.SpriteLeaser> sLeaserRef;

            /// <summary>
            /// Shader names whose sprites are darkened even when the drawable is not a
            /// PhysicalObject.
            /// </summary>
            private HashSet<string> canUse = new() { "FlatLight", "FlareBomb" };
            /// <summary>
            /// Sprites using these shader names get the default shader while dark; the name is
            /// saved so the shader can be looked up again from rCam.game.rainWorld.Shaders.
            /// </summary>
            private HashSet<string> replace = new()
                { "CicadaWing", "CoralCircuit", 
                    "DeadCoralCircuit",
                    "Decal", "JaggedCircle", 
                    "EelFin", "EelBody"
                };

            /// <summary>
            /// Sprite index to (vertex index to colour), holding the last bright colour seen before
            /// it was replaced with near-black.
            /// </summary>
            private readonly Dictionary<int, Dictionary<int, Color>> allColors = new();
            private readonly Dictionary<int, string> replaceShaders = new();

            public SpriteLeaserEx(RoomCamera.SpriteLeaser self)
            {
                sLeaserRef = new WeakReference<RoomCamera.SpriteLeaser>(self);
            }

            /// <summary>
            /// Dark mode depends on the realized creature, so an unrealized or non-player followed
            /// creature counts as not dark and triggers the restore branch.
            /// </summary>
            public void Update(float timeStacker, RoomCamera rCam, Vector2 camPos)
            {
                Player player = rCam.followAbstractCreature?.realizedCreature as Player;
                bool isDark = player != null && player.slugcatStats.name == Plugin.Dark;

                if (!sLeaserRef.TryGetTarget(out var sLeaser)) return;
                if (isDark)
                {
                    for (int i = 0; i < sLeaser.sprites.Length; i++)
                    {
                        FSprite sprite = sLeaser.sprites[i];

                        if (replace.Contains(sprite.shader.name))
                        {
                            // The ContainsKey guard keeps the first saved name and avoids a
                            // duplicate-key exception if the sprite gets its listed shader back
                            // and is replaced again.
                            if (!replaceShaders.ContainsKey(i)) replaceShaders.Add(i, sprite.shader.name);

                            sprite.shader = FShader.defaultShader;
                        }

                        // For drawables that are not physical objects, only sprites on Basic, the
                        // default shader or a canUse shader are darkened; physical objects are
                        // darkened whatever their shader.
                        if (sLeaser.drawableObject is not PhysicalObject &&
                            sprite.shader != FShader.Basic && sprite.shader != FShader.defaultShader &&
                            !canUse.Contains(sprite.shader.name)) continue;


                        // Per-vertex colours are used only for TriangleMesh with customColor and
                        // for CustomFSprite; anything else is handled through sprite.color.
                        if (sprite is TriangleMesh { customColor: true } mesh)
                        {
                            for (int j = 0; j < mesh.verticeColors.Length; j++)
                            {
                                // Colours whose sum is above 0.1 are saved and replaced with
                                // (0.01, 0.01, 0.01), whose sum of 0.03 fails this test next
                                // frame. The saved colour therefore stays until something writes a
                                // bright colour again, which then overwrites the stored value.
                                if (ColorValue(mesh.verticeColors[j]) > 0.1f)
                                {
                                    if (!allColors.ContainsKey(i)) allColors.Add(i, new());
                                    if (!allColors[i].ContainsKey(j)) allColors[i].Add(j, mesh.verticeColors[j]);
                                    else allColors[i][j] = mesh.verticeColors[j];

                                    mesh.verticeColors[j] = new(0.01f, 0.01f, 0.01f);
                                }
                            }
                        }
                        else if (sprite is CustomFSprite customSprite)
                        {
                            for (int j = 0; j < customSprite.verticeColors.Length; j++)
                            {
                                if (ColorValue(customSprite.verticeColors[j]) > 0.1f)
                                {
                                    if (!allColors.ContainsKey(i)) allColors.Add(i, new());
                                    if (!allColors[i].ContainsKey(j)) allColors[i].Add(j, customSprite.verticeColors[j]);
                                    else allColors[i][j] = customSprite.verticeColors[j];

                                    customSprite.verticeColors[j] = new(0.01f, 0.01f, 0.01f);
                                }
                            }
                        }
                        else
                        {
                            // A plain sprite has one colour, stored under vertex key 0.
                            if (ColorValue(sprite.color) > 0.1f)
                            {
                                if (!allColors.ContainsKey(i)) allColors.Add(i, new());
                                if (!allColors[i].ContainsKey(0)) allColors[i].Add(0, sprite.color);
                                else allColors[i][0] = sprite.color;

                                sprite.color = new(0.01f, 0.01f, 0.01f);
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < sLeaser.sprites.Length; i++)
                    {
                        FSprite sprite = sLeaser.sprites[i];

                        // Shaders are restored by looking up the saved name, whether or not the
                        // sprite's colour was ever changed.
                        if (replaceShaders.ContainsKey(i)) sprite.shader = rCam.game.rainWorld.Shaders[replaceShaders[i]];

                        // Sprites never darkened have no entry and keep their current colours.
                        if (!allColors.ContainsKey(i)) continue;

                        if (sprite is TriangleMesh { customColor: true } mesh)
                        {
                            for (int j = 0; j < mesh.verticeColors.Length; j++)
                            {
                                if (allColors[i].ContainsKey(j)) mesh.verticeColors[j] = allColors[i][j];
                            }
                        }
                        else if (sprite is CustomFSprite customSprite)
                        {
                            for (int j = 0; j < customSprite.verticeColors.Length; j++)
                            {
                                if (allColors[i].ContainsKey(j)) customSprite.verticeColors[j] = allColors[i][j];
                            }
                        }
                        else
                        {
                            if (allColors[i].ContainsKey(0)) sprite.color = allColors[i][0];
                        }
                    }

                    // Clearing after restoring means the next dark frame captures fresh original
                    // colours and shader names.
                    allColors.Clear();
                    replaceShaders.Clear();
                }
            }
        }

        #endregion

        #region On.Lantern
        /// <summary>
        /// Uses cameras[0] rather than rCam to choose dark mode. The beam's first sprite is hidden
        /// for the dark slugcat outside dream sessions and shown again otherwise; beams being
        /// deleted or drawn for a camera in another room are skipped.
        /// </summary>
        private static void LightBeam_DrawSprites(On.LightBeam.orig_DrawSprites orig, LightBeam self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            orig(self, sLeaser, rCam, timeStacker, camPos);
            if (self.slatedForDeletetion || self.room != rCam.room) return;

            if (self.room != null && self.room.game.cameras[0].followAbstractCreature?.realizedCreature is Player player && player.slugcatStats.name == Plugin.Dark &&
                self.room.game.session is not Dream.DarknessDreamSession)
                sLeaser.sprites[0].isVisible = false;
            else
                sLeaser.sprites[0].isVisible = true;
        }
        /// <summary>
        /// Sprite 2 is shrunk and faded only while the bomb is burning; nothing here sets it back.
        /// </summary>
        private static void FlareBomb_DrawSprites(On.FlareBomb.orig_DrawSprites orig, FlareBomb self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            orig(self, sLeaser, rCam, timeStacker, camPos);
            if (self.slatedForDeletetion || self.room != rCam.room) return;

            if (self.room != null && self.burning != 0f && self.room.game.cameras[0].followAbstractCreature?.realizedCreature is Player player && player.slugcatStats.name == Plugin.Dark &&
                self.room.game.session is not Dream.DarknessDreamSession)
            {
                sLeaser.sprites[2].scale = 0;
                sLeaser.sprites[2].alpha = 0;
            }
        }
        /// <summary>
        /// After the original update, the flare's light is moved one step ahead (pos + vel) and
        /// made invisible, and its radius is the flare formula divided by 20. For example, a bomb
        /// that is not thrown, with LightIntensity 1 and flashRad up to 70, gets max(flashRad, 60 +
        /// 10) / 20 = 3.5.
        /// </summary>
        private static void FlareBomb_Update(On.FlareBomb.orig_Update orig, FlareBomb self, bool eu)
        {
            orig(self, eu);
            if (self.slatedForDeletetion || self.room == null) return;

            if (self.light != null && self.room.game.cameras[0].followAbstractCreature?.realizedCreature is Player player && player.slugcatStats.name == Plugin.Dark &&
                self.room.game.session is not Dream.DarknessDreamSession)
            {
                self.light.setPos = self.firstChunk.pos + self.firstChunk.vel;
                self.light.setAlpha = 0f;
                self.light.setRad = Mathf.Max(self.flashRad, ((self.mode == Weapon.Mode.Thrown) ? Mathf.Lerp(60f, 290f, UnityEngine.Random.value) : 60f) + self.LightIntensity * 10f) / 20f;

            }
        }


        /// <summary>
        /// Collapses the glow weed's light radius for the dark slugcat, with no exception for dream
        /// sessions.
        /// </summary>
        private static void GlowWeed_Update(On.MoreSlugcats.GlowWeed.orig_Update orig, MoreSlugcats.GlowWeed self, bool eu)
        {
            orig(self, eu);
            if (self.slatedForDeletetion || self.room == null) return;

            if (self.room.game.cameras[0].followAbstractCreature?.realizedCreature is Player player && player.slugcatStats.name == Plugin.Dark && self.myLight != null)
                self.myLight.HardSetRad(0f);
        }

        /// <summary>
        /// Applies to every LightSource in the room, so lights from any source are collapsed
        /// outside dream sessions.
        /// </summary>
        private static void LightSource_Update(On.LightSource.orig_Update orig, LightSource self, bool eu)
        {
            orig(self, eu);
            if (self.slatedForDeletetion || self.room == null) return;

            if (self.room.game.cameras[0].followAbstractCreature?.realizedCreature is Player player && player.slugcatStats.name == Plugin.Dark && 
                self.room.game.session is not Dream.DarknessDreamSession)
                self.HardSetRad(0f);
        }


        /// <summary>
        /// The null-conditional chain lets a mouse with no room or game pass through without
        /// changes.
        /// </summary>
        private static void MouseGraphics_Update(On.MouseGraphics.orig_Update orig, MouseGraphics self)
        {
            orig(self);
            if (self.lightSource != null &&
                self.mouse?.room?.game?.cameras[0]?.followAbstractCreature?.realizedCreature is Player player && player.slugcatStats.name == Plugin.Dark)
            {
                self.lightSource.setRad = 0f;
                // Lerping halfway to black every update halves each channel per frame, for example
                // 1 to 0.5 to 0.25, unless something else resets the colour.
                self.lightSource.color = Color.Lerp(self.lightSource.color, Color.black, 0.5f);
                self.lightSource.setAlpha = 0f;
            }
        }

        private static void Lantern_Update(On.Lantern.orig_Update orig, Lantern self, bool eu)
        {
            orig(self, eu);
            if (self.slatedForDeletetion || self.room == null) return;

            if (self.lightSource != null && 
                self.room.game.cameras[0].followAbstractCreature?.realizedCreature is Player player && player.slugcatStats.name == Plugin.Dark)
            {
                self.lightSource.setRad = 0f;
                self.lightSource.setAlpha = 0f;
                // A fixed colour, (0.5, 0.1, 0), is set here rather than a darkened copy of the
                // current one, so it does not compound from frame to frame.
                self.lightSource.color = Color.Lerp(new Color(1f, 0.2f, 0f), Color.black, 0.5f);
            }
        }
        /// <summary>
        /// Sprites 2 and 3 are collapsed to zero scale and alpha for the dark slugcat, with no
        /// exception for dream sessions.
        /// </summary>
        private static void Lantern_DrawSprites(On.Lantern.orig_DrawSprites orig, Lantern self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            orig(self, sLeaser, rCam, timeStacker, camPos);
            if (self.slatedForDeletetion || self.room != rCam.room) return;

            if (self?.room != null && self.room.game.cameras[0].followAbstractCreature?.realizedCreature is Player player && player.slugcatStats.name == Plugin.Dark)
            {
                sLeaser.sprites[2].scale = 0;
                sLeaser.sprites[2].alpha = 0;

                sLeaser.sprites[3].scale = 0;
                sLeaser.sprites[3].alpha = 0;
            }
        }
        #endregion
    }
}
