// Stand-in for the game's sessions: the game loop, story and arena sessions, save state and slugcat stats.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using RWCustom;

public class SlugcatStats
{
    public class Name : ExtEnum<Name>
    {
        public Name(string value, bool requestLoad = false) : base(value, requestLoad) { }
        public static readonly Name White = new("White"), Red = new("Red"), Night = new("Night");
    }

    public Name name;
    /// <summary>
    /// malnourished is ignored and only the name is kept here, where the game works out the
    /// character's stats from both.
    /// </summary>
    public SlugcatStats(Name slugcat, bool malnourished) => name = slugcat;
}

public class GhostWorldPresence
{
    public class GhostID : ExtEnum<GhostID>
    {
        public GhostID(string value, bool requestLoad = false) : base(value, requestLoad) { }
        public static readonly GhostID CC = new("CC"), UW = new("UW");
    }
}

public class DeathPersistentSaveData
{
    public int karma, karmaCap = 4;
    public Dictionary<GhostWorldPresence.GhostID, int> ghostsTalkedTo = new();
}

public class SaveState
{
    public SlugcatStats.Name saveStateNumber;
    public int cycleNumber;
    public DeathPersistentSaveData deathPersistentSaveData = new();
    public SaveState(SlugcatStats.Name saveStateNumber) => this.saveStateNumber = saveStateNumber;

    public static string SetCustomData(AbstractPhysicalObject apo, string baseString) => baseString + string.Concat(apo.unrecognizedAttributes.Select(a => "<oA>" + a));

    // Split text in local 0, the object in local 5, the next field's index in local 6.
    public static AbstractPhysicalObject AbstractPhysicalObjectFromString(World world, string objString)
    {
        string[] array = Regex.Split(objString, "<oA>");
        EntityID id = EntityID.FromString(array[0]);
        AbstractPhysicalObject.AbstractObjectType type = new(array[1], false);
        WorldCoordinate pos = WorldCoordinate.FromString(array[2]);
        bool isSpear = type == AbstractPhysicalObject.AbstractObjectType.Spear;
        AbstractPhysicalObject apo = new AbstractPhysicalObject(world, type, null, pos, id);
        int index = 3;
        // Only spears get a typed object here: explosive from field 4, hue from 5, needle from 8,
        // fields 3, 6 and 7 dropped, the rest kept from 9 on; other types stay plain, unlike the
        // game's per-type parsing.
        if (isSpear)
        {
            apo = new AbstractSpear(world, null, pos, id, array[4] == "1", float.Parse(array[5], CultureInfo.InvariantCulture));
            ((AbstractSpear)apo).needle = array[8] == "1";
            index = 9;
        }
        apo.unrecognizedAttributes = array.Skip(index).ToArray();
        return apo;
    }
}

public class GameSession
{
    public RainWorldGame game;
    public SlugcatStats characterStats;
    public List<AbstractCreature> Players = new();
    public GameSession(RainWorldGame game) => this.game = game;
}

public class StoryGameSession : GameSession
{
    public SlugcatStats.Name saveStateNumber;
    public SaveState saveState;

    public StoryGameSession(SlugcatStats.Name saveStateNumber, RainWorldGame game) : base(game)
    {
        this.saveStateNumber = saveStateNumber;
        saveState = new SaveState(saveStateNumber);
        characterStats = new SlugcatStats(saveStateNumber, false);
    }
}

public class ArenaGameSession : GameSession
{
    public ArenaGameSession(RainWorldGame game) : base(game) { }
}

/// <summary>A game in the host's world: a story of a character, or a dream whose session its dream gives.</summary>
public class RainWorldGame : MainLoopProcess
{
    public RainWorld rainWorld;
    public GameSession session;
    public World world;
    public RoomCamera[] cameras;
    public RainWorldGame storyGame;
    private int nextID;

    public RainWorldGame(ProcessManager manager, SlugcatStats.Name character, Nutils.hook.DreamNutils dream = null) : base(manager)
    {
        rainWorld = manager.rainWorld;
        storyGame = dream == null ? null : manager.currentMainLoop as RainWorldGame;
        manager.currentMainLoop = this;
        session = dream == null ? new StoryGameSession(character, this) : dream.GetSession(this, character);
        world = new World(this, rainWorld.worldRooms(), rainWorld.worldData);
        cameras = new[] { new RoomCamera(this, 0) };
    }

    public List<AbstractCreature> Players => session.Players;
    public bool IsStorySession => session is StoryGameSession;
    public bool IsArenaSession => session is ArenaGameSession;
    public StoryGameSession GetStorySession => session as StoryGameSession;
    public SlugcatStats.Name StoryCharacter => GetStorySession?.saveStateNumber;
    public EntityID GetNewID() => new(-1, ++nextID);

    public override void RawUpdate(float dt) => Update();

    public void Update()
    {
        foreach (var room in world.abstractRooms.Select(r => r.realizedRoom).Where(r => r != null))
        {
            // The game brings the abstract creatures of the rooms it runs into them.
            foreach (var c in room.abstractRoom.creatures.Where(c => c.realizedCreature == null).ToList()) c.RealizeInRoom();
            room.Update();
        }
        if (session is Nutils.hook.DreamGameSession dream)
        {
            dream.SessionCounter++;
            dream.Update();
        }
        foreach (var cam in cameras)
        {
            cam.Update();
            cam.DrawUpdate(1f, 1f);
        }
    }

    /// <summary>A player of the session's character (or the one given) at a tile of a room, realizing the room; the camera follows the first.</summary>
    public AbstractCreature SpawnPlayer(string roomName, IntVector2 tile, SlugcatStats.Name character = null)
    {
        var abstractRoom = world.GetAbstractRoom(roomName);
        var player = new AbstractCreature(world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Slugcat), null, new WorldCoordinate(abstractRoom.index, tile.x, tile.y, -1), GetNewID());
        player.state = new PlayerState(player, Players.Count, character ?? session.characterStats.name, false);
        Players.Add(player);
        abstractRoom.AddEntity(player);
        if (abstractRoom.realizedRoom == null) abstractRoom.RealizeRoom(world, this);
        else player.RealizeInRoom();
        if (cameras[0].followAbstractCreature != null) return player;
        cameras[0].followAbstractCreature = player;
        cameras[0].ChangeRoom(abstractRoom.realizedRoom, 0);
        return player;
    }

    /// <summary>The cycle ends in sleep: a dream may play before the next cycle.</summary>
    public void Win(bool malnourished)
    {
        // Here Win only runs the dream hook and counts the cycle up; the game's Win also saves and
        // switches to the sleep screen.
        Nutils.hook.DreamSessionHook.PlayDream(this, malnourished);
        GetStorySession.saveState.cycleNumber++;
    }

    /// <summary>The story reaches the game's ending: the outro registered for its character plays, else the game's own.</summary>
    public void GoToEnding()
    {
        var outro = Nutils.hook.SceneHook.outros.FirstOrDefault(o => o.character == StoryCharacter.value);
        var show = new Menu.SlideShow(manager, outro.id ?? new Menu.SlideShow.SlideShowID("RegularOutro")) { song = outro.song };
        outro.build?.Invoke(show);
        manager.currentMainLoop = show;
    }

    /// <summary>
    /// Here the main loop is just handed back to storyGame; the game's ExitGame saves and requests
    /// a process switch.
    /// </summary>
    public void ExitGame(bool asDeath, bool asQuit) => manager.currentMainLoop = storyGame;
}
