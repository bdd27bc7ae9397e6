// Stand-in for the generated On. and IL. hook namespaces: the events the mod adds to, three lines each.
#pragma warning disable CS0067

namespace On
{
    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        /// <summary>
        /// Removing a handler does nothing in this stub, unlike MonoMod's generated On events,
        /// whose remove accessor takes the hook off again; the same empty remove is on every event
        /// in this file.
        /// </summary>
        public static event hook_OnModsInit OnModsInit { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_PostModsInit(global::RainWorld self);
        public delegate void hook_PostModsInit(orig_PostModsInit orig, global::RainWorld self);
        public static event hook_PostModsInit PostModsInit { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_Update(global::RainWorld self);
        public delegate void hook_Update(orig_Update orig, global::RainWorld self);
        public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
    }
    public static class WorldLoader
    {
        public delegate void orig_NextActivity(global::WorldLoader self);
        public delegate void hook_NextActivity(orig_NextActivity orig, global::WorldLoader self);
        public static event hook_NextActivity NextActivity { add => global::HookGen.Add(value); remove { } }
    }
    public static class FRenderer
    {
        public delegate void orig_GetFacetRenderLayer(global::FRenderer self, out global::FFacetRenderLayer renderLayer, out int firstFacetIndex, global::FFacetType facetType, global::FAtlas atlas, global::FShader shader, int numberOfFacetsNeeded);
        public delegate void hook_GetFacetRenderLayer(orig_GetFacetRenderLayer orig, global::FRenderer self, out global::FFacetRenderLayer renderLayer, out int firstFacetIndex, global::FFacetType facetType, global::FAtlas atlas, global::FShader shader, int numberOfFacetsNeeded);
        public static event hook_GetFacetRenderLayer GetFacetRenderLayer { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_Clear(global::FRenderer self);
        public delegate void hook_Clear(orig_Clear orig, global::FRenderer self);
        public static event hook_Clear Clear { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_ClearLayersThatUseAtlas(global::FRenderer self, global::FAtlas atlas);
        public delegate void hook_ClearLayersThatUseAtlas(orig_ClearLayersThatUseAtlas orig, global::FRenderer self, global::FAtlas atlas);
        public static event hook_ClearLayersThatUseAtlas ClearLayersThatUseAtlas { add => global::HookGen.Add(value); remove { } }
    }
    public static class RainWorldGame
    {
        public delegate void orig_RawUpdate(global::RainWorldGame self, float dt);
        public delegate void hook_RawUpdate(orig_RawUpdate orig, global::RainWorldGame self, float dt);
        public static event hook_RawUpdate RawUpdate { add => global::HookGen.Add(value); remove { } }
    }
    public static class RoomCamera
    {
        public delegate void orig_ctor(global::RoomCamera self, global::RainWorldGame game, int cameraNumber);
        public delegate void hook_ctor(orig_ctor orig, global::RoomCamera self, global::RainWorldGame game, int cameraNumber);
        public static event hook_ctor ctor { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_ChangeRoom(global::RoomCamera self, global::Room newRoom, int cameraPosition);
        public delegate void hook_ChangeRoom(orig_ChangeRoom orig, global::RoomCamera self, global::Room newRoom, int cameraPosition);
        public static event hook_ChangeRoom ChangeRoom { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_Update(global::RoomCamera self);
        public delegate void hook_Update(orig_Update orig, global::RoomCamera self);
        public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_ApplyPalette(global::RoomCamera self);
        public delegate void hook_ApplyPalette(orig_ApplyPalette orig, global::RoomCamera self);
        public static event hook_ApplyPalette ApplyPalette { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_ChangeBothPalettes(global::RoomCamera self, int palA, int palB, float blend);
        public delegate void hook_ChangeBothPalettes(orig_ChangeBothPalettes orig, global::RoomCamera self, int palA, int palB, float blend);
        public static event hook_ChangeBothPalettes ChangeBothPalettes { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_ChangeFadePalette(global::RoomCamera self, int palB, float blend);
        public delegate void hook_ChangeFadePalette(orig_ChangeFadePalette orig, global::RoomCamera self, int palB, float blend);
        public static event hook_ChangeFadePalette ChangeFadePalette { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_ChangeMainPalette(global::RoomCamera self, int palA);
        public delegate void hook_ChangeMainPalette(orig_ChangeMainPalette orig, global::RoomCamera self, int palA);
        public static event hook_ChangeMainPalette ChangeMainPalette { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_ChangeCameraToPlayer(global::RoomCamera self, global::AbstractCreature cameraTarget);
        public delegate void hook_ChangeCameraToPlayer(orig_ChangeCameraToPlayer orig, global::RoomCamera self, global::AbstractCreature cameraTarget);
        public static event hook_ChangeCameraToPlayer ChangeCameraToPlayer { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_DrawUpdate(global::RoomCamera self, float timeStacker, float timeSpeed);
        public delegate void hook_DrawUpdate(orig_DrawUpdate orig, global::RoomCamera self, float timeStacker, float timeSpeed);
        public static event hook_DrawUpdate DrawUpdate { add => global::HookGen.Add(value); remove { } }
        public static class SpriteLeaser
        {
            public delegate void orig_ctor(global::RoomCamera.SpriteLeaser self, global::IDrawable obj, global::RoomCamera rCam);
            public delegate void hook_ctor(orig_ctor orig, global::RoomCamera.SpriteLeaser self, global::IDrawable obj, global::RoomCamera rCam);
            public static event hook_ctor ctor { add => global::HookGen.Add(value); remove { } }
            public delegate void orig_Update(global::RoomCamera.SpriteLeaser self, float timeStacker, global::RoomCamera rCam, global::UnityEngine.Vector2 camPos);
            public delegate void hook_Update(orig_Update orig, global::RoomCamera.SpriteLeaser self, float timeStacker, global::RoomCamera rCam, global::UnityEngine.Vector2 camPos);
            public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
        }
    }
    public static class Room
    {
        public delegate void orig_Loaded(global::Room self);
        public delegate void hook_Loaded(orig_Loaded orig, global::Room self);
        public static event hook_Loaded Loaded { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_InGameNoise(global::Room self, global::Noise.InGameNoise noise);
        public delegate void hook_InGameNoise(orig_InGameNoise orig, global::Room self, global::Noise.InGameNoise noise);
        public static event hook_InGameNoise InGameNoise { add => global::HookGen.Add(value); remove { } }
        public delegate global::ChunkSoundEmitter orig_PlaySound_SoundID_BodyChunk_bool_float_float_bool(global::Room self, global::SoundID soundId, global::BodyChunk chunk, bool loop, float vol, float pitch, bool randomStartPosition);
        public delegate global::ChunkSoundEmitter hook_PlaySound_SoundID_BodyChunk_bool_float_float_bool(orig_PlaySound_SoundID_BodyChunk_bool_float_float_bool orig, global::Room self, global::SoundID soundId, global::BodyChunk chunk, bool loop, float vol, float pitch, bool randomStartPosition);
        public static event hook_PlaySound_SoundID_BodyChunk_bool_float_float_bool PlaySound_SoundID_BodyChunk_bool_float_float_bool { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_PlaySound_SoundID_Vector2_float_float(global::Room self, global::SoundID soundId, global::UnityEngine.Vector2 pos, float vol, float pitch);
        public delegate void hook_PlaySound_SoundID_Vector2_float_float(orig_PlaySound_SoundID_Vector2_float_float orig, global::Room self, global::SoundID soundId, global::UnityEngine.Vector2 pos, float vol, float pitch);
        public static event hook_PlaySound_SoundID_Vector2_float_float PlaySound_SoundID_Vector2_float_float { add => global::HookGen.Add(value); remove { } }
    }
    public static class Creature
    {
        public delegate void orig_Update(global::Creature self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Creature self, bool eu);
        public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_Violence(global::Creature self, global::BodyChunk source, global::UnityEngine.Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus);
        public delegate void hook_Violence(orig_Violence orig, global::Creature self, global::BodyChunk source, global::UnityEngine.Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus);
        public static event hook_Violence Violence { add => global::HookGen.Add(value); remove { } }
    }
    public static class Lizard
    {
        public delegate void orig_Violence(global::Lizard self, global::BodyChunk source, global::UnityEngine.Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos onAppendagePos, global::Creature.DamageType type, float damage, float stunBonus);
        public delegate void hook_Violence(orig_Violence orig, global::Lizard self, global::BodyChunk source, global::UnityEngine.Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos onAppendagePos, global::Creature.DamageType type, float damage, float stunBonus);
        public static event hook_Violence Violence { add => global::HookGen.Add(value); remove { } }
    }
    public static class StoryGameSession
    {
        public delegate void orig_ctor(global::StoryGameSession self, global::SlugcatStats.Name saveStateNumber, global::RainWorldGame game);
        public delegate void hook_ctor(orig_ctor orig, global::StoryGameSession self, global::SlugcatStats.Name saveStateNumber, global::RainWorldGame game);
        public static event hook_ctor ctor { add => global::HookGen.Add(value); remove { } }
    }
    public static class Player
    {
        public delegate void orig_ctor(global::Player self, global::AbstractCreature abstractCreature, global::World world);
        public delegate void hook_ctor(orig_ctor orig, global::Player self, global::AbstractCreature abstractCreature, global::World world);
        public static event hook_ctor ctor { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
        public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
        public static class NPCStats
        {
            public delegate void orig_ctor(global::Player.NPCStats self, global::Player player);
            public delegate void hook_ctor(orig_ctor orig, global::Player.NPCStats self, global::Player player);
            public static event hook_ctor ctor { add => global::HookGen.Add(value); remove { } }
        }
    }
    public static class PlayerGraphics
    {
        public delegate void orig_DrawSprites(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_Update(global::PlayerGraphics self);
        public delegate void hook_Update(orig_Update orig, global::PlayerGraphics self);
        public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
    }
    public static class AbstractPhysicalObject
    {
        public delegate void orig_Realize(global::AbstractPhysicalObject self);
        public delegate void hook_Realize(orig_Realize orig, global::AbstractPhysicalObject self);
        public static event hook_Realize Realize { add => global::HookGen.Add(value); remove { } }
    }
    public static class AbstractSpear
    {
        public delegate void orig_ctor_World_Spear_WorldCoordinate_EntityID_bool(global::AbstractSpear self, global::World world, global::Spear realizedObject, global::WorldCoordinate pos, global::EntityID ID, bool explosive);
        public delegate void hook_ctor_World_Spear_WorldCoordinate_EntityID_bool(orig_ctor_World_Spear_WorldCoordinate_EntityID_bool orig, global::AbstractSpear self, global::World world, global::Spear realizedObject, global::WorldCoordinate pos, global::EntityID ID, bool explosive);
        public static event hook_ctor_World_Spear_WorldCoordinate_EntityID_bool ctor_World_Spear_WorldCoordinate_EntityID_bool { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_ctor_World_Spear_WorldCoordinate_EntityID_bool_float(global::AbstractSpear self, global::World world, global::Spear realizedObject, global::WorldCoordinate pos, global::EntityID ID, bool explosive, float hue);
        public delegate void hook_ctor_World_Spear_WorldCoordinate_EntityID_bool_float(orig_ctor_World_Spear_WorldCoordinate_EntityID_bool_float orig, global::AbstractSpear self, global::World world, global::Spear realizedObject, global::WorldCoordinate pos, global::EntityID ID, bool explosive, float hue);
        public static event hook_ctor_World_Spear_WorldCoordinate_EntityID_bool_float ctor_World_Spear_WorldCoordinate_EntityID_bool_float { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_ctor_World_Spear_WorldCoordinate_EntityID_bool_bool(global::AbstractSpear self, global::World world, global::Spear realizedObject, global::WorldCoordinate pos, global::EntityID ID, bool explosive, bool electric);
        public delegate void hook_ctor_World_Spear_WorldCoordinate_EntityID_bool_bool(orig_ctor_World_Spear_WorldCoordinate_EntityID_bool_bool orig, global::AbstractSpear self, global::World world, global::Spear realizedObject, global::WorldCoordinate pos, global::EntityID ID, bool explosive, bool electric);
        public static event hook_ctor_World_Spear_WorldCoordinate_EntityID_bool_bool ctor_World_Spear_WorldCoordinate_EntityID_bool_bool { add => global::HookGen.Add(value); remove { } }
    }
    public static class Lantern
    {
        public delegate void orig_DrawSprites(global::Lantern self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::Lantern self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_Update(global::Lantern self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Lantern self, bool eu);
        public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
    }
    public static class MouseGraphics
    {
        public delegate void orig_Update(global::MouseGraphics self);
        public delegate void hook_Update(orig_Update orig, global::MouseGraphics self);
        public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
    }
    public static class LightSource
    {
        public delegate void orig_Update(global::LightSource self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::LightSource self, bool eu);
        public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
    }
    public static class LightBeam
    {
        public delegate void orig_DrawSprites(global::LightBeam self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::LightBeam self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites { add => global::HookGen.Add(value); remove { } }
    }
    public static class FlareBomb
    {
        public delegate void orig_Update(global::FlareBomb self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::FlareBomb self, bool eu);
        public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
        public delegate void orig_DrawSprites(global::FlareBomb self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::FlareBomb self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites { add => global::HookGen.Add(value); remove { } }
    }
    public static class ShortcutGraphics
    {
        public delegate void orig_Draw(global::ShortcutGraphics self, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_Draw(orig_Draw orig, global::ShortcutGraphics self, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_Draw Draw { add => global::HookGen.Add(value); remove { } }
    }
    public static class RainCycle
    {
        public delegate void orig_ctor(global::RainCycle self, global::World world, float minutes);
        public delegate void hook_ctor(orig_ctor orig, global::RainCycle self, global::World world, float minutes);
        public static event hook_ctor ctor { add => global::HookGen.Add(value); remove { } }
    }
    public static class Oracle
    {
        public delegate void orig_Update(global::Oracle self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Oracle self, bool eu);
        public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
    }
}
namespace On.MoreSlugcats
{
    public static class GlowWeed
    {
        public delegate void orig_Update(global::MoreSlugcats.GlowWeed self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::MoreSlugcats.GlowWeed self, bool eu);
        public static event hook_Update Update { add => global::HookGen.Add(value); remove { } }
    }
}
namespace On.Menu
{
    public static class MainMenu
    {
        public delegate void orig_ctor(global::Menu.MainMenu self, global::ProcessManager manager, bool showRegionSpecificBkg);
        public delegate void hook_ctor(orig_ctor orig, global::Menu.MainMenu self, global::ProcessManager manager, bool showRegionSpecificBkg);
        public static event hook_ctor ctor { add => global::HookGen.Add(value); remove { } }
    }
}
namespace IL
{
    public static class AbstractSpear
    {
        /// <summary>
        /// As with the On events, removing a manipulator does nothing in this stub, while MonoMod's
        /// generated IL events undo the IL change on remove.
        /// </summary>
        public static event global::MonoMod.Cil.ILContext.Manipulator ToString { add => global::HookGen.IL(typeof(global::AbstractSpear), "ToString", value); remove { } }
    }
    public static class SaveState
    {
        public static event global::MonoMod.Cil.ILContext.Manipulator AbstractPhysicalObjectFromString { add => global::HookGen.IL(typeof(global::SaveState), "AbstractPhysicalObjectFromString", value); remove { } }
    }
}
namespace IL.Menu
{
    public static class IntroRoll
    {
        public static event global::MonoMod.Cil.ILContext.Manipulator ctor { add => global::HookGen.IL(typeof(global::Menu.IntroRoll), "ctor", value); remove { } }
    }
}
