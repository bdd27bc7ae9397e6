// Stand-in for the game's world: rooms, the world loader, entities, coordinates and noises.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public struct WorldCoordinate
{
    public int room, x, y, abstractNode;
    public WorldCoordinate(int room, int x, int y, int abstractNode) { this.room = room; this.x = x; this.y = y; this.abstractNode = abstractNode; }
    public override string ToString() => $"{room}.{x}.{y}.{abstractNode}";
    public static WorldCoordinate FromString(string s)
    {
        var p = s.Split('.').Select(int.Parse).ToArray();
        return new WorldCoordinate(p[0], p[1], p[2], p[3]);
    }
}

public struct EntityID
{
    public int spawner, number, altSeed;
    public EntityID(int spawner, int number) { this.spawner = spawner; this.number = number; altSeed = -1; }
    public override string ToString() => $"ID.{spawner}.{number}";
    public static EntityID FromString(string s)
    {
        var p = s.Split('.');
        return new EntityID(int.Parse(p[1]), int.Parse(p[2]));
    }
}

public class RoomSettings
{
    public class RoomEffect
    {
        public class Type : ExtEnum<Type>
        {
            public Type(string value, bool requestLoad = false) : base(value, requestLoad) { }
            public static readonly Type AboveCloudsView = new("AboveCloudsView"), RoofTopView = new("RoofTopView");
        }
        public Type type;
    }

    public class FadePalette
    {
        public int palette;
        public float[] fades;
    }

    public int Palette, EffectColorA = -1, EffectColorB = -1;
    public FadePalette fadePalette;
    public List<RoomEffect> effects = new();
}

public class AbstractRoom
{
    public string name;
    public int index;
    public int[] connections = new int[0];
    public IntVector2[] shortcuts;
    public RoomSettings settings;
    public World world;
    public Room realizedRoom;
    public List<AbstractWorldEntity> entities = new();
    public List<AbstractCreature> creatures = new();

    public AbstractRoom(string name, IntVector2[] shortcuts, RoomSettings settings)
    {
        this.name = name;
        this.shortcuts = shortcuts;
        this.settings = settings;
    }

    public void AddEntity(AbstractWorldEntity ent)
    {
        ent.Move(index);
        if (!entities.Contains(ent)) entities.Add(ent);
        if (ent is AbstractCreature c && !creatures.Contains(c)) creatures.Add(c);
    }

    public void RemoveEntity(AbstractWorldEntity ent)
    {
        entities.Remove(ent);
        if (ent is AbstractCreature c) creatures.Remove(c);
    }

    /// <summary>Makes the room, loads it, and realizes what is in it.</summary>
    public Room RealizeRoom(World world, RainWorldGame game)
    {
        if (realizedRoom != null) return realizedRoom;
        realizedRoom = new Room(game, world, this);
        realizedRoom.Loaded();
        foreach (var e in entities.OfType<AbstractPhysicalObject>().ToList()) e.RealizeInRoom();
        return realizedRoom;
    }
}

/// <summary>Joins the rooms as the world data's lines ("A : B, C") say, one activity at a time.</summary>
public class WorldLoader
{
    public class Activity : ExtEnum<Activity>
    {
        public Activity(string value, bool requestLoad = false) : base(value, requestLoad) { }
        public static readonly Activity Init = new("Init"), MappingRooms = new("MappingRooms"), Finished = new("Finished");
    }

    public Activity activity = Activity.Init;
    private readonly World world;
    private readonly string[] lines;

    public WorldLoader(World world, string[] lines)
    {
        this.world = world;
        this.lines = lines;
    }

    public void NextActivity()
    {
        if (activity == Activity.Init)
        {
            activity = Activity.MappingRooms;
            foreach (var parts in lines.Select(l => l.Split(':')))
                world.GetAbstractRoom(parts[0].Trim()).connections = parts[1].Split(',').Select(n => world.GetAbstractRoom(n.Trim()).index).ToArray();
        }
        else activity = Activity.Finished;
    }
}

public class World
{
    public RainWorldGame game;
    public AbstractRoom[] abstractRooms;
    public RainCycle rainCycle;

    public World(RainWorldGame game, AbstractRoom[] rooms, string[] worldData)
    {
        this.game = game;
        abstractRooms = rooms;
        for (int i = 0; i < rooms.Length; i++)
        {
            rooms[i].index = i;
            rooms[i].world = this;
        }
        var loader = new WorldLoader(this, worldData);
        while (loader.activity != WorldLoader.Activity.Finished) loader.NextActivity();
        rainCycle = new RainCycle(this, 10f);
    }

    public AbstractRoom GetAbstractRoom(string name) => abstractRooms.FirstOrDefault(r => r.name == name);
    public AbstractRoom GetAbstractRoom(int index) => index >= 0 && index < abstractRooms.Length ? abstractRooms[index] : null;
}

public class RainCycle
{
    public int cycleLength;
    public RainCycle(World world, float minutes) => cycleLength = (int)(minutes * 60f * 40f);
}

public class ChunkSoundEmitter { }

public class Room
{
    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
    public RoomSettings roomSettings;
    public bool fullyLoaded, ReadyForPlayer;
    public List<IntVector2> lockedShortcuts = new();
    public List<UpdatableAndDeletable> updateList = new();
    public List<IDrawable> drawableObjects = new();
    public IntVector2[] shortcutsIndex => abstractRoom.shortcuts;

    public Room(RainWorldGame game, World world, AbstractRoom abstractRoom)
    {
        this.game = game;
        this.world = world;
        this.abstractRoom = abstractRoom;
        roomSettings = abstractRoom.settings;
    }

    /// <summary>
    /// Loading only sets the two ready flags in this stub, while the game's Room.Loaded also sets
    /// up the room's contents from its settings.
    /// </summary>
    public void Loaded() => fullyLoaded = ReadyForPlayer = true;

    public void AddObject(UpdatableAndDeletable obj)
    {
        if (updateList.Contains(obj)) return;
        obj.room = this;
        obj.slatedForDeletetion = false;
        updateList.Add(obj);
        (obj as PhysicalObject)?.InitiateGraphicsModule();
        var drawable = obj is PhysicalObject po && po.graphicsModule != null ? po.graphicsModule : obj as IDrawable;
        if (drawable == null) return;
        drawableObjects.Add(drawable);
        foreach (var cam in game.cameras.Where(c => c.room == this)) cam.NewObjectInRoom(drawable);
    }

    public void RemoveObject(UpdatableAndDeletable obj)
    {
        updateList.Remove(obj);
        drawableObjects.Remove(obj is PhysicalObject po && po.graphicsModule != null ? po.graphicsModule : obj as IDrawable);
    }

    public void Update()
    {
        foreach (var obj in updateList.ToList())
        {
            if (!obj.slatedForDeletetion && obj.room == this)
            {
                obj.Update(false);
                (obj as PhysicalObject)?.graphicsModule?.Update();
            }
            if (obj.slatedForDeletetion || obj.room != this) RemoveObject(obj);
        }
    }

    /// <summary>
    /// The noise is dropped in this stub; the game's Room.InGameNoise passes it on to the creatures
    /// in the room, so no creature here ever hears a noise.
    /// </summary>
    public void InGameNoise(Noise.InGameNoise noise) { }
    /// <summary>
    /// This stub plays nothing and returns a new, empty emitter, while the game's Room.PlaySound
    /// plays the sound at the chunk.
    /// </summary>
    public ChunkSoundEmitter PlaySound(SoundID soundId, BodyChunk chunk, bool loop, float vol, float pitch, bool randomStartPosition) => new();
    /// <summary>
    /// This overload also plays nothing here, unlike the game, which plays the sound at the given
    /// position.
    /// </summary>
    public void PlaySound(SoundID soundId, Vector2 pos, float vol, float pitch) { }
}

namespace Noise
{
    public struct InGameNoise
    {
        public Vector2 pos;
        public float strength, interesting;
        public PhysicalObject sourceObject;
        public InGameNoise(Vector2 pos, float strength, PhysicalObject sourceObject, float interesting)
        {
            this.pos = pos;
            this.strength = strength;
            this.sourceObject = sourceObject;
            this.interesting = interesting;
        }
    }
}
