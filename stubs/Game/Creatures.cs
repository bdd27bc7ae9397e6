// Stand-in for the game's creatures: templates, states, AI trackers, players, lizards and scavengers; no physics or AI runs.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class CreatureTemplate
{
    public class Type : ExtEnum<Type>
    {
        public Type(string value, bool requestLoad = false) : base(value, requestLoad) { }
        public static readonly Type Slugcat = new("Slugcat"), Scavenger = new("Scavenger"), BlackLizard = new("BlackLizard"), Fly = new("Fly");
    }

    public Type type;
}

public static class StaticWorld
{
    /// <summary>
    /// This stub builds a new template on each call, with only its type set. The game returns one
    /// shared template per type from its static table.
    /// </summary>
    public static CreatureTemplate GetCreatureTemplate(CreatureTemplate.Type type) => new() { type = type };
    public static CreatureTemplate GetCreatureTemplate(string type) => new() { type = new CreatureTemplate.Type(type) };
}

public class SocialMemory
{
    public class Relationship
    {
        public float like, fear, know;
        public Relationship(EntityID subjectID) { }
    }

    public List<Relationship> relationShips = new();
}

public class CreatureState
{
    public AbstractCreature creature;
    public SocialMemory socialMemory = new();
    public CreatureState(AbstractCreature creature) => this.creature = creature;
}

public class HealthState : CreatureState
{
    public float health = 1f;
    public HealthState(AbstractCreature creature) : base(creature) { }
}

public class LizardState : HealthState
{
    public LizardState(AbstractCreature creature) : base(creature) { }
}

public class PlayerState : CreatureState
{
    public int playerNumber, foodInStomach;
    public SlugcatStats.Name slugcatCharacter;
    public bool isPup;

    public PlayerState(AbstractCreature crit, int playerNumber, SlugcatStats.Name slugcatCharacter, bool isGhost) : base(crit)
    {
        this.playerNumber = playerNumber;
        this.slugcatCharacter = slugcatCharacter;
    }
}

public class Tracker
{
    public class CreatureRepresentation
    {
        public AbstractCreature representedCreature;
    }

    public List<CreatureRepresentation> creatures = new();
    public void CreatureNoticed(AbstractCreature crit) => creatures.Add(new CreatureRepresentation { representedCreature = crit });
}

public class PreyTracker
{
    public class TrackedPrey
    {
        public Tracker.CreatureRepresentation critRep;
    }

    public List<TrackedPrey> prey = new();
    public void AddPrey(Tracker.CreatureRepresentation creature) => prey.Add(new TrackedPrey { critRep = creature });
}

public class ArtificialIntelligence
{
    public Tracker tracker = new();
    public PreyTracker preyTracker = new();
}

public class LizardAI : ArtificialIntelligence { }

public class AbstractCreatureAI
{
    public ArtificialIntelligence RealAI;
}

public class AbstractCreature : AbstractPhysicalObject
{
    public struct Personality
    {
        public float sympathy, energy, bravery, nervous, aggression, dominance;
    }

    public CreatureTemplate creatureTemplate;
    public CreatureState state;
    public AbstractCreatureAI abstractAI = new();
    public Personality personality;

    public AbstractCreature(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID) : base(world, AbstractObjectType.Creature, realizedCreature, pos, ID)
    {
        this.creatureTemplate = creatureTemplate;
        // Only a slug pup gets a player state here and only a black lizard a health state. Every
        // other creature keeps a plain state, so Violence kills it at damage 1 or more. In the
        // game many other types, scavengers among them, carry health.
        if (creatureTemplate.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC)
            state = new PlayerState(this, 0, MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Slugpup, false) { isPup = true };
        else state = creatureTemplate.type == CreatureTemplate.Type.BlackLizard ? new LizardState(this) : new CreatureState(this);
    }

    public Creature realizedCreature => realizedObject as Creature;
}

public class Creature : PhysicalObject
{
    public class DamageType : ExtEnum<DamageType>
    {
        public DamageType(string value, bool requestLoad = false) : base(value, requestLoad) { }
        public static readonly DamageType Stab = new("Stab");
    }

    public class Grasp
    {
        public enum Shareability { CanNotShare, CanOnlyShareWithNonExclusive, CanShare }

        public Creature grabber;
        public PhysicalObject grabbed;
        public Grasp(Creature grabber, PhysicalObject grabbed)
        {
            this.grabber = grabber;
            this.grabbed = grabbed;
        }
    }

    public Grasp[] grasps = new Grasp[2];
    public bool dead, inShortcut;
    public int stun;
    public IntVector2? enteringShortCut;

    public Creature(AbstractCreature abstractCreature, World world) : base(abstractCreature) { }

    public AbstractCreature abstractCreature => abstractPhysicalObject as AbstractCreature;
    public BodyChunk mainBodyChunk => firstChunk;
    public virtual Color ShortCutColor() => Color.white;
    public void Stun(int st) => stun = Math.Max(stun, st);
    public virtual void Die() => dead = true;

    // A creature with health dies in the update after its health drops below 0; one without dies of one full hit.
    public override void Update(bool eu)
    {
        if (abstractCreature.state is HealthState h && h.health < 0f && !dead) Die();
        if (stun > 0) stun--;
    }

    public virtual void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, DamageType type, float damage, float stunBonus)
    {
        if (abstractCreature.state is HealthState h) h.health -= damage;
        else if (damage >= 1f) Die();
    }

    /// <summary>
    /// Grabbing always succeeds here and ignores the chunk, shareability, dominance and pacifying
    /// arguments. In the game, these decide whether an object already held by another creature can
    /// be taken, so the call can return false.
    /// </summary>
    public bool Grab(PhysicalObject obj, int graspUsed, int chunkGrabbed, Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant, bool pacifying)
    {
        if (grasps[graspUsed] != null) ReleaseGrasp(graspUsed);
        grasps[graspUsed] = new Grasp(this, obj);
        obj.grabbedBy.Add(grasps[graspUsed]);
        return true;
    }

    public void ReleaseGrasp(int grasp)
    {
        if (grasps[grasp] == null) return;
        grasps[grasp].grabbed.grabbedBy.Remove(grasps[grasp]);
        grasps[grasp] = null;
    }

    public void LoseAllGrasps()
    {
        for (int i = 0; i < grasps.Length; i++) ReleaseGrasp(i);
    }

    /// <summary>Comes out of a shortcut into another room, at a tile.</summary>
    public void SpitOutOfShortCut(IntVector2 pos, Room newRoom, bool spitOutAllSticks)
    {
        RemoveFromRoom();
        newRoom.abstractRoom.AddEntity(abstractCreature);
        abstractCreature.pos = new WorldCoordinate(newRoom.abstractRoom.index, pos.x, pos.y, -1);
        foreach (var c in bodyChunks) c.pos = new Vector2(pos.x * 20f + 10f, pos.y * 20f + 10f);
        inShortcut = false;
        newRoom.AddObject(this);
    }
}

public class Player : Creature
{
    public class NPCStats
    {
        public bool Dark;
        public float H, S, L;
        public NPCStats(Player player) { }
    }

    public class PlayerController
    {
        public virtual InputPackage GetInput() => default;
    }

    public struct InputPackage
    {
        public int x, y;
        public InputPackage(bool gamePad, Options.ControlSetup.Preset controllerType, int x, int y, bool jmp, bool thrw, bool pckp, bool mp, bool crouchToggle)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class SlugOnBack
    {
        public Player slugcat;
        public void SlugToBack(Player playerToBack) => slugcat = playerToBack;
    }

    public NPCStats npcStats;
    public PlayerController controller;
    public InputPackage[] input = new InputPackage[10];
    public bool standing;
    public int swallowAndRegurgitateCounter;
    public SlugOnBack slugOnBack = new();
    public Grasp dangerGrasp;

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
        bodyChunks = new[] { firstChunk, new BodyChunk(this, firstChunk.pos, 0.2f) };
        if (isNPC) npcStats = new NPCStats(this);
    }

    public PlayerState playerState => abstractCreature.state as PlayerState;
    public bool isNPC => abstractCreature.creatureTemplate.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC;
    public SlugcatStats slugcatStats => isNPC ? new SlugcatStats(playerState.slugcatCharacter, false) : abstractCreature.world.game.session.characterStats;
    public int KarmaCap => abstractCreature.world.game.GetStorySession?.saveState.deathPersistentSaveData.karmaCap ?? 9;

    public override void InitiateGraphicsModule() => graphicsModule ??= new PlayerGraphics(this);

    public override void Update(bool eu)
    {
        base.Update(eu);
        Array.Copy(input, 0, input, 1, input.Length - 1);
        // With no controller, this stub stores an all-zero input, whereas the game reads the
        // player's own input device in that case.
        input[0] = controller?.GetInput() ?? default;
    }

    public void SlugcatGrab(PhysicalObject obj, int graspUsed) => Grab(obj, graspUsed, 0, Grasp.Shareability.CanOnlyShareWithNonExclusive, 0.5f, true, false);
    public int FreeHand() => Array.IndexOf(grasps, null);
    public void AddFood(int add) => playerState.foodInStomach += add;

    public void SuperHardSetPosition(Vector2 pos)
    {
        foreach (var c in bodyChunks) c.pos = pos;
    }
}

public class PlayerGraphics : GraphicsModule
{
    public PlayerGraphics(PhysicalObject ow) : base(ow) => ow.spriteCount = 12;
    public Player player => owner as Player;
    /// <summary>
    /// This stub does nothing here, while in the game this update moves and animates the player's
    /// drawn body parts every frame.
    /// </summary>
    public override void Update() { }
    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
}

public class Lizard : Creature
{
    public Lizard(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) => abstractCreature.abstractAI.RealAI = new LizardAI();
    public LizardState LizardState => abstractCreature.state as LizardState;
    public LizardAI AI => abstractCreature.abstractAI.RealAI as LizardAI;

    public override void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos onAppendagePos, DamageType type, float damage, float stunBonus)
        => base.Violence(source, directionAndMomentum, hitChunk, onAppendagePos, type, damage, stunBonus);
}

public class Scavenger : Creature
{
    public Scavenger(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) => abstractCreature.abstractAI.RealAI = new ArtificialIntelligence();

    public void Throw(Vector2 throwDir)
    {
        var weapon = grasps[0].grabbed as Weapon;
        ReleaseGrasp(0);
        weapon.mode = Weapon.Mode.Thrown;
        weapon.thrownBy = this;
        weapon.firstChunk.vel = throwDir * 40f;
    }
}

public static class Options
{
    public static class ControlSetup
    {
        public enum Preset { None }
    }
}
