// Stand-in for Nutils: dream registration and dream sessions, and the outro and scene registry.
using System;
using System.Collections.Generic;
using System.Linq;
using Menu;
using RWCustom;

namespace Nutils.hook
{
    public abstract class DreamNutils
    {
        public virtual bool AllowDefaultSpawn => false;
        public virtual SlugcatStats.Name DefaultSpawnName => null;
        public virtual bool IsSingleWorld => true;
        public virtual string FirstRoom => null;
        public virtual float DeathFadeIn => 1f;
        public virtual float SleepFadeIn => 1f;
        public virtual bool HasHUD => true;
        public virtual bool ForceSave => false;
        public abstract DreamGameSession GetSession(RainWorldGame game, SlugcatStats.Name name);
        public abstract bool HasDreamThisCycle(RainWorldGame game, bool malnourished);
    }

    public class DreamGameSession : GameSession
    {
        public DreamNutils owner;
        public int SessionCounter;

        public DreamGameSession(RainWorldGame game, SlugcatStats.Name name, DreamNutils ow) : base(game)
        {
            characterStats = new SlugcatStats(name, false);
            owner = ow;
        }

        public virtual void Update() { }
        public virtual void PostFirstRoomRealized() { }
        public AbstractCreature SpawnPlayerInRoom(string room, IntVector2 tile, SlugcatStats.Name name = null) => game.SpawnPlayer(room, tile, name);
        public AbstractCreature SpawnPlayerInShortCut(string room, int shortcut) => game.SpawnPlayer(room, game.world.GetAbstractRoom(room).shortcuts[shortcut]);
        public void AddPlayer(AbstractCreature player) => Players.Add(player);
    }

    public static class DreamSessionHook
    {
        public static readonly List<DreamNutils> dreams = new();
        public static void RegisterDream(DreamNutils dream) => dreams.Add(dream);

        /// <summary>The first registered dream that has one this cycle plays: its first room is realized, then the session's setup runs.</summary>
        public static void PlayDream(RainWorldGame story, bool malnourished)
        {
            var dream = dreams.FirstOrDefault(d => d.HasDreamThisCycle(story, malnourished));
            if (dream == null) return;
            var game = new RainWorldGame(story.manager, story.StoryCharacter, dream);
            game.world.GetAbstractRoom(dream.FirstRoom).RealizeRoom(game.world, game);
            ((DreamGameSession)game.session).PostFirstRoomRealized();
        }
    }

    public static class SceneHook
    {
        public static readonly List<(string character, string song, SlideShow.SlideShowID id, Action<SlideShow> build)> outros = new();
        public static readonly Dictionary<MenuScene.SceneID, Action<MenuScene>> scenes = new();
        public static void AddOutroSlideShow(string character, string song, SlideShow.SlideShowID id, Action<SlideShow> build) => outros.Add((character, song, id, build));
        public static void AddScene(MenuScene.SceneID id, Action<MenuScene> build) => scenes[id] = build;
    }
}
