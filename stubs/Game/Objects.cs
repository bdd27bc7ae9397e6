// Stand-in for the game's objects: abstract entities, physical objects and items, drawn plainly.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public interface IDrawable
{
    void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer);
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;
    public virtual void Update(bool eu) { }
    public virtual void Destroy() => slatedForDeletetion = true;
    public void RemoveFromRoom() => room?.RemoveObject(this);
}

/// <summary>What every plain drawable here does: a few Futile_White sprites in a container, drawn at its place.</summary>
public class Drawn : UpdatableAndDeletable, IDrawable
{
    public int spriteCount = 1;
    public Vector2 drawPos;
    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = Enumerable.Range(0, spriteCount).Select(_ => new FSprite("Futile_White")).ToArray();
        AddToContainer(sLeaser, rCam, null);
    }
    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        foreach (var s in sLeaser.sprites) s.SetPosition(drawPos - camPos);
        if (slatedForDeletetion || room != rCam.room) sLeaser.CleanSpritesAndRemove();
    }
    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
    {
        newContainer ??= rCam.ReturnFContainer("Items");
        foreach (var s in sLeaser.sprites) newContainer.AddChild(s);
    }
}

public class CosmeticSprite : Drawn { }

public class AbstractWorldEntity
{
    public World world;
    public WorldCoordinate pos;
    public EntityID ID;

    public AbstractWorldEntity(World world, WorldCoordinate pos, EntityID ID)
    {
        this.world = world;
        this.pos = pos;
        this.ID = ID;
    }

    public void Move(int room)
    {
        // Here the entity only leaves its old abstract room and is not added to the new one, as it
        // is by the game's Move.
        if (pos.room != room) world.GetAbstractRoom(pos.room)?.RemoveEntity(this);
        pos.room = room;
    }
}

public class AbstractPhysicalObject : AbstractWorldEntity
{
    public class AbstractObjectType : ExtEnum<AbstractObjectType>
    {
        public AbstractObjectType(string value, bool requestLoad = false) : base(value, requestLoad) { }
        public static readonly AbstractObjectType Creature = new("Creature"), Spear = new("Spear"), FlareBomb = new("FlareBomb"), DataPearl = new("DataPearl"), Lantern = new("Lantern");
    }

    public AbstractObjectType type;
    public PhysicalObject realizedObject;
    public string[] unrecognizedAttributes = new string[0];

    public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID) : base(world, pos, ID)
    {
        this.type = type;
        this.realizedObject = realizedObject;
    }

    public void Realize()
    {
        if (realizedObject != null) return;
        // Types other than creatures, spears, flare bombs and lanterns all realize as a DataPearl
        // here, and creature types outside the four named become plain Creatures, unlike the
        // game's per-type realization.
        if (this is AbstractCreature c)
        {
            var t = c.creatureTemplate.type;
            realizedObject = t == CreatureTemplate.Type.Slugcat || t == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC ? new Player(c, world)
                : t == CreatureTemplate.Type.BlackLizard ? new Lizard(c, world) : t == CreatureTemplate.Type.Scavenger ? new Scavenger(c, world) : new Creature(c, world);
        }
        else if (type == AbstractObjectType.Spear) realizedObject = new Spear(this, world);
        else if (type == AbstractObjectType.FlareBomb) realizedObject = new FlareBomb(this, world);
        else if (type == AbstractObjectType.Lantern) realizedObject = new Lantern(this);
        else realizedObject = new DataPearl(this, world);
    }

    public void RealizeInRoom()
    {
        Realize();
        world.GetAbstractRoom(pos.room)?.realizedRoom?.AddObject(realizedObject);
    }
}

public class AbstractConsumable : AbstractPhysicalObject
{
    public AbstractConsumable(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, object consumableData)
        : base(world, type, realizedObject, pos, ID) { }
}

public class AbstractSpear : AbstractPhysicalObject
{
    public int stuckInWallCycles;
    public bool explosive, electric, needle;
    public float hue;
    public int electricCharge;

    public AbstractSpear(World world, Spear realizedObject, WorldCoordinate pos, EntityID ID, bool explosive) : base(world, AbstractObjectType.Spear, realizedObject, pos, ID) => this.explosive = explosive;
    public AbstractSpear(World world, Spear realizedObject, WorldCoordinate pos, EntityID ID, bool explosive, float hue) : base(world, AbstractObjectType.Spear, realizedObject, pos, ID)
    {
        this.explosive = explosive;
        this.hue = hue;
    }
    public AbstractSpear(World world, Spear realizedObject, WorldCoordinate pos, EntityID ID, bool explosive, bool electric) : base(world, AbstractObjectType.Spear, realizedObject, pos, ID)
    {
        this.explosive = explosive;
        this.electric = electric;
    }

    // Text in local 0; the custom-data suffix is added by SaveState.SetCustomData.
    public override string ToString()
    {
        string text = string.Join("<oA>", ID, type, pos, stuckInWallCycles, explosive ? "1" : "0", hue, electric ? "1" : "0", electricCharge, needle ? "1" : "0");
        text = SaveState.SetCustomData(this, text);
        return text;
    }
}

public class BodyChunk
{
    public PhysicalObject owner;
    public Vector2 pos, vel;
    public float mass;
    public BodyChunk(PhysicalObject owner, Vector2 pos, float mass)
    {
        this.owner = owner;
        this.pos = pos;
        this.mass = mass;
    }
}

public static class SharedPhysics
{
    public struct CollisionResult
    {
        public PhysicalObject obj;
        public BodyChunk chunk;
        public PhysicalObject.Appendage.Pos onAppendagePos;
        /// <summary>
        /// hitSomething and collisionPoint are dropped here, though the game's CollisionResult
        /// keeps both.
        /// </summary>
        public CollisionResult(PhysicalObject obj, BodyChunk chunk, PhysicalObject.Appendage.Pos onAppendagePos, bool hitSomething, Vector2 collisionPoint)
        {
            this.obj = obj;
            this.chunk = chunk;
            this.onAppendagePos = onAppendagePos;
        }
    }
}

public static class ArrayExtension
{
    public static int IndexOf<T>(this T[] array, T item) => Array.IndexOf(array, item);
}

public class PhysicalObject : Drawn
{
    public class Appendage
    {
        public class Pos { }
    }

    public AbstractPhysicalObject abstractPhysicalObject;
    public BodyChunk[] bodyChunks;
    public GraphicsModule graphicsModule;
    public List<Creature.Grasp> grabbedBy = new();

    public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject)
    {
        this.abstractPhysicalObject = abstractPhysicalObject;
        bodyChunks = new[] { new BodyChunk(this, new Vector2(abstractPhysicalObject.pos.x * 20f + 10f, abstractPhysicalObject.pos.y * 20f + 10f), 0.1f) };
    }

    public BodyChunk firstChunk => bodyChunks[0];
    public float TotalMass => bodyChunks.Sum(c => c.mass);
    public virtual void InitiateGraphicsModule() { }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        drawPos = firstChunk.pos;
        base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
    }
}

public class GraphicsModule : IDrawable
{
    public PhysicalObject owner;
    public GraphicsModule(PhysicalObject owner) => this.owner = owner;
    public virtual void Update() { }
    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => owner.InitiateSprites(sLeaser, rCam);
    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => owner.DrawSprites(sLeaser, rCam, timeStacker, camPos);
    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer) => owner.AddToContainer(sLeaser, rCam, newContainer);
}

public class Weapon : PhysicalObject
{
    public class Mode : ExtEnum<Mode>
    {
        public Mode(string value, bool requestLoad = false) : base(value, requestLoad) { }
        public static readonly Mode Free = new("Free"), Thrown = new("Thrown");
    }

    public Mode mode = Mode.Free;
    public Creature thrownBy;
    public Weapon(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
}

public class Spear : Weapon
{
    public float spearDamageBonus = 1f;
    public Color color = Color.white, blinkColor = Color.white;
    public int blink;

    public Spear(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject) { }

    public AbstractSpear abstractSpear => abstractPhysicalObject as AbstractSpear;

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        sLeaser.sprites[0].color = color;
    }

    public virtual bool HitSomething(SharedPhysics.CollisionResult result, bool eu)
    {
        // Only creatures take stab damage here, with a fixed stun of 20, and the spear neither
        // sticks nor changes mode, unlike in the game.
        if (result.obj is Creature c) c.Violence(firstChunk, firstChunk.vel, result.chunk, result.onAppendagePos, Creature.DamageType.Stab, spearDamageBonus, 20f);
        return result.obj != null;
    }
}

public class FlareBomb : Weapon
{
    public LightSource light;
    public float burning, flashRad = 300f;
    public FlareBomb(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject) => spriteCount = 3;
    public float LightIntensity => burning > 0f ? 1f : 0f;

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => base.DrawSprites(sLeaser, rCam, timeStacker, camPos);

    public override void Update(bool eu)
    {
        if (burning <= 0f) return;
        burning += 1f / 40f;
        if (light == null) room.AddObject(light = new LightSource(firstChunk.pos, false, Color.white, this));
        light.setRad = flashRad;
    }
}

public class Lantern : PhysicalObject
{
    public LightSource lightSource;
    public Lantern(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) => spriteCount = 4;
    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => base.DrawSprites(sLeaser, rCam, timeStacker, camPos);

    public override void Update(bool eu)
    {
        if (lightSource == null) room.AddObject(lightSource = new LightSource(firstChunk.pos, false, new Color(1f, 0.2f, 0f), this));
        lightSource.setPos = firstChunk.pos;
        lightSource.setRad = 250f;
        lightSource.setAlpha = 1f;
    }
}

public class LightSource : Drawn
{
    public Vector2 pos;
    public float rad, alpha = 1f;
    public Color color;
    public float? setRad, setAlpha;
    public Vector2? setPos;

    /// <summary>
    /// environmentalLight and tiedToObject are ignored here, so the light is not removed with its
    /// object as the game's light source is.
    /// </summary>
    public LightSource(Vector2 initPos, bool environmentalLight, Color color, UpdatableAndDeletable tiedToObject)
    {
        pos = initPos;
        this.color = color;
    }

    public override void Update(bool eu)
    {
        if (setPos.HasValue) pos = setPos.Value;
        if (setRad.HasValue) rad = setRad.Value;
        if (setAlpha.HasValue) alpha = setAlpha.Value;
        setPos = null;
        setRad = setAlpha = null;
    }

    public void HardSetRad(float r) => rad = r;
}

public class LightBeam : Drawn
{
    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
}

public class DataPearl : PhysicalObject
{
    public class AbstractDataPearl : AbstractConsumable
    {
        public class DataPearlType : ExtEnum<DataPearlType>
        {
            public DataPearlType(string value, bool requestLoad = false) : base(value, requestLoad) { }
            public static readonly DataPearlType Misc = new("Misc");
        }

        public AbstractDataPearl(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, object consumableData, DataPearlType dataPearlType)
            : base(world, type, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData) { }
    }

    public DataPearl(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject) { }
    public AbstractDataPearl AbstractPearl => abstractPhysicalObject as AbstractDataPearl;
}

public class Oracle : PhysicalObject
{
    public Oracle(AbstractPhysicalObject abstractPhysicalObject, Room room) : base(abstractPhysicalObject) => this.room = room;
    /// <summary>
    /// An empty update here, so the oracle does nothing, unlike the game's, which runs its behavior
    /// each tick.
    /// </summary>
    public override void Update(bool eu) { }
}

public class ScavengerOutpost : UpdatableAndDeletable, IDrawable
{
    public readonly List<(AbstractPhysicalObject item, int value)> fees = new();
    public void FeeRecieved(Player player, AbstractPhysicalObject item, int value) => fees.Add((item, value));
    public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => sLeaser.sprites = new FSprite[0];
    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) { }
    public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer) { }
}

public class ShortcutGraphics
{
    public RoomCamera camera;
    public Dictionary<int, FSprite> sprites = new();
    public ShortcutGraphics(RoomCamera camera) => this.camera = camera;
    /// <summary>
    /// Draws nothing in this stub, where the game draws the shortcut entrances and creatures moving
    /// through shortcuts.
    /// </summary>
    public void Draw(float timeStacker, Vector2 camPos) { }
}

public class MouseGraphics : GraphicsModule
{
    public LightSource lightSource;
    public MouseGraphics(PhysicalObject owner) : base(owner) { }
    public Creature mouse => owner as Creature;
    /// <summary>
    /// Does nothing here, unlike the game's mouse graphics, which move its body parts each update.
    /// </summary>
    public override void Update() { }
}

namespace MoreSlugcats
{
    public class GlowWeed : PhysicalObject
    {
        public LightSource myLight;
        public GlowWeed(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
        /// <summary>
        /// Does nothing here, so the weed's light is never made, unlike in the game.
        /// </summary>
        public override void Update(bool eu) { }
    }

    public static class MoreSlugcatsEnums
    {
        public static class CreatureTemplateType
        {
            public static readonly CreatureTemplate.Type SlugNPC = new("SlugNPC");
        }

        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name Slugpup = new("Slugpup");
        }
    }
}
