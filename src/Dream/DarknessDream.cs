/*
 * Chooses and runs five scripted dream sequences for the Plugin.Dark campaign.
 * DarknessDream.HasDreamThisCycle maps the current cycle number to a dream index and stores it in
 * tmpIndex, and GetSession and FirstRoom read that stored value, so HasDreamThisCycle must run
 * before them. DarknessDreamSession then spawns the actors for that index in
 * PostFirstRoomRealized, and on each Update it calls the matching UpdateDreamN, which does its
 * one-time setup once the room is ready and ends the game on its own condition. The nested
 * controllers replace player input with fixed directions keyed to SessionCounter thresholds.
 */
using System;
using System.Linq;
using RWCustom;
using Nutils.hook;

using UnityEngine;


namespace Darkness.Dream
{
    /// <summary>
    /// Dream definition whose properties and session factory all depend on the index computed by
    /// HasDreamThisCycle.
    /// </summary>
    class DarknessDream : DreamNutils
    {
        /// <summary>
        /// Dream index from the last HasDreamThisCycle call, 0 meaning no dream. It stays 0 until
        /// that call, so GetSession would then build a Red session and FirstRoom would return
        /// "CC_S01".
        /// </summary>
        int tmpIndex;
        public override bool AllowDefaultSpawn => true;
        public override SlugcatStats.Name DefaultSpawnName => SlugcatStats.Name.Red;
        public override bool IsSingleWorld => false;

        /// <summary>
        /// Picks the dreamer from the stored index rather than the name argument: indices up to 3
        /// (including 0) use Red, 4 uses Slugpup and anything higher uses Plugin.Dark. The index is
        /// passed on so the session runs the matching script.
        /// </summary>
        public override DreamGameSession GetSession(RainWorldGame game, SlugcatStats.Name name)
        {
            if (tmpIndex <= 3) return new DarknessDreamSession(game, SlugcatStats.Name.Red, this, tmpIndex);
            else if (tmpIndex == 4) return new DarknessDreamSession(game, MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Slugpup, this, tmpIndex);
            else return new DarknessDreamSession(game, Plugin.Dark, this, tmpIndex);
        }

        /// <summary>
        /// Starting room for each dream index. This must match the room each case in
        /// DarknessDreamSession.PostFirstRoomRealized spawns into, or the player is placed in a
        /// room that was not loaded first.
        /// </summary>
        public override string FirstRoom
        {
            get
            {
                switch (tmpIndex)
                {
                    case 1:
                        return "CC_A16";
                    case 2:
                        return "GW_C11";
                    case 3:
                        return "SB_D03";
                    case 4:
                        return "SB_I01";
                    case 5:
                        return "SB_A12";
                    default:
                        return "CC_S01";
                }
            }
        }

        public override float DeathFadeIn => 4.5f;
        public override float SleepFadeIn => 4.5f;
        public override bool HasHUD => false;
        public override bool ForceSave => true;

        /// <summary>
        /// Computes the index and caches it in tmpIndex as a side effect, so a dream happens only
        /// when the index is above zero.
        /// </summary>
        public override bool HasDreamThisCycle(RainWorldGame game, bool malnourished)
        {
            return (tmpIndex = DreamIndex(game)) > 0;
        }

        /// <summary>
        /// Returns 0 outside story sessions and for any other character. For Plugin.Dark, cycles 5,
        /// 9, 14, 20 and 23 give dreams 1 to 5, for example cycle 14 gives 3, and every other cycle
        /// gives 0.
        /// </summary>
        int DreamIndex(RainWorldGame game)
        {
            if (game.IsStorySession && game.session.characterStats.name == Plugin.Dark)
            {
                switch (game.GetStorySession.saveState.cycleNumber)
                {
                    case 5:
                        return 1;
                    case 9:
                        return 2;
                    case 14:
                        return 3;
                    case 20:
                        return 4;
                    case 23:
                        return 5;
                    default:
                        return 0;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Runs one dream: PostFirstRoomRealized spawns the player and props, and Update drives the
    /// per-dream script until it calls ExitGame.
    /// </summary>
    class DarknessDreamSession : DreamGameSession
    {
        /// <summary>
        /// Player the scripts watch. In dream 3 it is first the Red player and is then replaced by
        /// the spawned pup.
        /// </summary>
        public Player focusPlayer;
        /// <summary>
        /// Guards each UpdateDreamN setup so it runs only once, on the first update where the room
        /// is loaded and the player is out of shortcuts.
        /// </summary>
        bool dreamInit = false;
        public int dreamIndex;

        /// <summary>
        /// Dream 2 pearl that the player holds at start; hasPearl records that a scavenger has
        /// taken it, so the payment block runs only once.
        /// </summary>
        DataPearl pearl;
        public bool hasPearl;

        /// <summary>
        /// Dream 5 actors: a black lizard and a scavenger spawned during setup.
        /// </summary>
        AbstractCreature lizard;
        AbstractCreature sc;

        /// <summary>
        /// Set when the dream 5 scavenger has thrown its flare bomb, so the throw and exit happen
        /// only once.
        /// </summary>
        bool ready;

        /// <summary>
        /// Scavenger position recorded at dream 5 setup, used to pin it in place for the first 40
        /// counts.
        /// </summary>
        Vector2 pos;

        public DarknessDreamSession(RainWorldGame game, SlugcatStats.Name name, DreamNutils ow, int dreamIndex) : base(game, name, ow)
        {
            this.dreamIndex = dreamIndex;
        }

        /// <summary>
        /// Base update runs first. Indices outside 1 to 5 run no script.
        /// </summary>
        public override void Update()
        {
            base.Update();
            switch (dreamIndex)
            {
                case 1:
                    UpdateDream1();
                    break;
                case 2:
                    UpdateDream2();
                    break;
                case 3:
                    UpdateDream3();
                    break;
                case 4:
                    UpdateDream4();
                    break;
                case 5:
                    UpdateDream5();
                    break;
            }
        }

        /// <summary>
        /// Scavenger-and-lizard dream: a friendly scavenger is held in place, the lizard is set to
        /// hunt it, and when they come close the scavenger throws a flare bomb at the lizard and
        /// the dream ends.
        /// </summary>
        private void UpdateDream5()
        {
            if (!dreamInit && focusPlayer?.room != null && focusPlayer.room.fullyLoaded && focusPlayer.room.ReadyForPlayer && !focusPlayer.inShortcut)
            {
                int roomIndex = game.world.GetAbstractRoom("SB_A12").index;
                // The scavenger goes into the player's room entity list, but the lizard goes into
                // the list of the room looked up by name; both use the SB_A12 index for their
                // coordinates.
                sc = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Scavenger), null, new WorldCoordinate(roomIndex, 13, 7, -1), game.GetNewID());
                focusPlayer.room.abstractRoom.AddEntity(sc);
                sc.RealizeInRoom();
                lizard = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.BlackLizard), null, new WorldCoordinate(roomIndex, 37, 8, -1), game.GetNewID());
                game.world.GetAbstractRoom(roomIndex).AddEntity(lizard);
                lizard.RealizeInRoom();
                // Drops anything the scavenger spawned holding, so grasp 0 is empty for the flare
                // bomb check below.
                sc.realizedCreature.LoseAllGrasps();
                // Adds one relationship toward the player and edits index 0. That assumes the list
                // was empty, so the new entry is the first one.
                sc.state.socialMemory.relationShips.Add(new SocialMemory.Relationship(focusPlayer.abstractCreature.ID));
                sc.state.socialMemory.relationShips[0].like = 1;
                sc.state.socialMemory.relationShips[0].know = 1;
                sc.state.socialMemory.relationShips[0].fear = 0;
                sc.personality.bravery = 0.1f;
                sc.personality.nervous = 0.1f;
                sc.personality.aggression = 0.5f;
                sc.personality.dominance = 0.5f;
                sc.personality.sympathy = 1f;
                sc.personality.energy = 0.3f;
                // Records the realized spawn point so the pinning step below can reset to it.
                pos = sc.realizedCreature.mainBodyChunk.pos;
                // Seals the room in both directions: for each exit, the first back-link in the
                // neighbouring room that points here is set to -1, then this room's own link is
                // set to -1, so nothing travels in or out.
                for (int i2 =0;i2 < focusPlayer.room.abstractRoom.connections.Length; i2++)
                {
                    for(int i3 = 0; i3 < game.world.GetAbstractRoom(focusPlayer.room.abstractRoom.connections[i2]).connections.Length; i3++)
                    {
                        if (game.world.GetAbstractRoom(focusPlayer.room.abstractRoom.connections[i2]).connections[i3] == focusPlayer.room.abstractRoom.index)
                        {
                            game.world.GetAbstractRoom(focusPlayer.room.abstractRoom.connections[i2]).connections[i3] = -1;
                            break;
                        }
                    }    
                    focusPlayer.room.abstractRoom.connections[i2] = -1;
                }
                
                dreamInit = true;
                Plugin.Log("Dream 5 init");
            }
            if (dreamInit)
            {
                // For counts below 40 the scavenger is forced back to its spawn point each update.
                if(SessionCounter < 40)
                {
                    sc.realizedCreature.mainBodyChunk.pos = pos;
                }
                // At exactly count 40 the lizard is made to notice the scavenger and take its
                // tracker entry as prey. The Find relies on CreatureNoticed having added that
                // entry.
                if(SessionCounter == 40)
                {
                    lizard.abstractAI.RealAI.tracker.CreatureNoticed(sc);
                    lizard.abstractAI.RealAI.preyTracker.AddPrey(lizard.abstractAI.RealAI.tracker.creatures.Find(i => i.representedCreature == sc));
                    Plugin.Log("Dream 5 lizard find prey");
                }
                // Every update, any held object that is not a FlareBomb is removed and destroyed,
                // so the scavenger cannot arm itself with items it picks up. The bomb handed over
                // below survives this filter.
                for (int i = 0; i < sc.realizedCreature.grasps.Length; i++)
                {
                    Creature.Grasp grasp= sc.realizedCreature.grasps[i];
                    if (grasp != null && !(grasp.grabbed is FlareBomb))
                    {
                        Plugin.Log(" remove unused object " + grasp.grabbed.abstractPhysicalObject.type);
                        grasp.grabbed.RemoveFromRoom();
                        grasp.grabbed.Destroy();
                        sc.realizedCreature.ReleaseGrasp(i);
                    }
                }
                // Fires when the lizard is within 200 units of the scavenger or of the player. A
                // scavenger busy holding anything keeps grasps[0] non-null and delays the throw
                // until the filter above clears it.
                if(Custom.DistLess(lizard.realizedCreature.mainBodyChunk.pos,sc.realizedCreature.mainBodyChunk.pos,200) || Custom.DistLess(focusPlayer.mainBodyChunk.pos, lizard.realizedCreature.mainBodyChunk.pos, 200))
                {
                    if (sc.realizedCreature.grasps[0] == null && !ready)
                    {
                        // The bomb is created at a fixed tile in the player's room, realized,
                        // added to the room and then grabbed into grasp 0 and thrown along the
                        // direction from scavenger to lizard.
                        AbstractConsumable abstractConsumable = new AbstractConsumable(game.world, AbstractPhysicalObject.AbstractObjectType.FlareBomb, null,
                            new WorldCoordinate(focusPlayer.room.abstractRoom.index, 11, 7, -1), game.GetNewID(), -1, -1, null);
                        focusPlayer.room.abstractRoom.AddEntity(abstractConsumable);
                        abstractConsumable.Realize();
                        FlareBomb bomb = abstractConsumable.realizedObject as FlareBomb;
                        focusPlayer.room.AddObject(abstractConsumable.realizedObject);
                        (sc.realizedCreature as Scavenger).Grab(bomb, 0, 0, Creature.Grasp.Shareability.CanNotShare, 1f, true, false);
                        (sc.realizedCreature as Scavenger).Throw(Custom.DirVec(sc.realizedCreature.mainBodyChunk.pos, lizard.realizedCreature.mainBodyChunk.pos));
                        ready = true;
                        // The player is stunned and the game exit is requested in the same update.
                        // Moving SessionCounter to 2000 takes it far beyond the 40-count pinning
                        // window.
                        focusPlayer.Stun(300);
                        game.ExitGame(false, false);
                        SessionCounter = 2000;
                    }
                }
                // Cleared every update so the scavenger never completes a move into a shortcut.
                sc.realizedCreature.enteringShortCut = null;
            }
        }

        /// <summary>
        /// Lizard dream: shortcuts are locked, after count 250 every black lizard in the room hunts
        /// the player, and the dream ends when the player dies or is seized.
        /// </summary>
        private void UpdateDream4()
        {

            if (!dreamInit && focusPlayer?.room != null && focusPlayer.room.fullyLoaded && focusPlayer.room.ReadyForPlayer && !focusPlayer.inShortcut)
            {
                foreach (IntVector2 vector in focusPlayer.room.shortcutsIndex)
                {
                    focusPlayer.room.lockedShortcuts.Add(vector);
                }
                dreamInit = true;
                Plugin.Log("Dream 4 init");
            }
            // Each realized black lizard in the player's room is checked every update after count
            // 250, so lizards that appear later are also set on the player.
            if (focusPlayer?.room != null && focusPlayer.room.fullyLoaded && SessionCounter > 250)
            {
                foreach (var c in focusPlayer.room.abstractRoom.creatures.Where(i=>i.creatureTemplate.type == CreatureTemplate.Type.BlackLizard))
                {
                    if(c.realizedCreature is Lizard l)
                    {
                        // tr is a lazy query, so after CreatureNoticed adds the player to the
                        // tracker, tr.First() evaluates again and finds the new entry. Prey is
                        // added only when no prey entry already points at the player, which avoids
                        // duplicates across updates.
                        var tr = l.AI.tracker.creatures.Where(i => i.representedCreature == focusPlayer.abstractCreature);
                        if (!tr.Any()) l.AI.tracker.CreatureNoticed(focusPlayer.abstractCreature);
                        if (l.AI.preyTracker.prey.Count(i => i.critRep.representedCreature == focusPlayer.abstractCreature) == 0) l.AI.preyTracker.AddPrey(tr.First());
                    }
                }
            }
            // After count 205 any scripted controller is dropped.
            if (focusPlayer!=null && SessionCounter > 205)
            {
                focusPlayer.controller = null;
            }
            // A non-null dangerGrasp means something has hold of the player, which ends the dream
            // before death.
            if(focusPlayer != null && (focusPlayer.dead || focusPlayer.dangerGrasp != null))
            {
                game.ExitGame(false, false);
            }
        }

        /// <summary>
        /// Dream 3: once the room is ready, every shortcut is locked so the watched player cannot
        /// leave, and the dream ends only on that player's death. focusPlayer here is the pup
        /// assigned at the end of the case 3 setup.
        /// </summary>
        private void UpdateDream3()
        {
            if (!dreamInit && focusPlayer?.room != null && focusPlayer.room.fullyLoaded && focusPlayer.room.ReadyForPlayer && !focusPlayer.inShortcut)
            {
                dreamInit = true;
                Plugin.Log("Dream 3 init");
                foreach (IntVector2 vector in focusPlayer.room.shortcutsIndex)
                {
                    focusPlayer.room.lockedShortcuts.Add(vector);
                }
            }
            if (focusPlayer != null && focusPlayer.dead)
            {
                game.ExitGame(false, false);
            }
        }

        /// <summary>
        /// Pearl trade dream: the player carries a pup and holds a pearl, and when a scavenger
        /// takes the pearl the outpost is paid and the dream runs out.
        /// </summary>
        private void UpdateDream2()
        {
            if (!dreamInit && focusPlayer?.room != null && focusPlayer.room.fullyLoaded && focusPlayer.room.ReadyForPlayer && !focusPlayer.inShortcut)
            {
                AbstractCreature pup = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC), null,
                    focusPlayer.abstractCreature.pos, game.GetNewID());
                pup.ID.altSeed = -10;
                focusPlayer.room.abstractRoom.AddEntity(pup);
                pup.RealizeInRoom(); 
                Player p = pup.realizedCreature as Player;
                // The pup is moved onto the player's body chunk before SlugToBack is called.
                p.SuperHardSetPosition(focusPlayer.mainBodyChunk.pos);
                focusPlayer.slugOnBack.SlugToBack(p);
                DataPearl.AbstractDataPearl abstractDataPearl = new DataPearl.AbstractDataPearl(game.world, AbstractPhysicalObject.AbstractObjectType.DataPearl, null,
                    focusPlayer.abstractCreature.pos, game.GetNewID(), focusPlayer.abstractCreature.pos.room, 0, null,
                    DataPearl.AbstractDataPearl.DataPearlType.Misc);
                focusPlayer.room.abstractRoom.AddEntity(abstractDataPearl);
                abstractDataPearl.RealizeInRoom();
                // The pearl is realized before SlugcatGrab so a physical object exists to put in
                // grasp 0.
                focusPlayer.SlugcatGrab(abstractDataPearl.realizedObject, 0);
                pearl = abstractDataPearl.realizedObject as DataPearl;
                dreamInit = true;
                Plugin.Log("Dream 2 init");
            }
            // Triggers when the first grabber of the pearl is a scavenger. hasPearl keeps this
            // from running again on later updates.
            if(!hasPearl && pearl != null && pearl.grabbedBy.Count > 0 && pearl.grabbedBy[0].grabber is Scavenger)
            {
                Plugin.Log("Dream 2 Scavenger pick the pearl!");
                hasPearl = true;
                // Jumping the counter to 2000 moves DreamController2 into its late phases: idle
                // until 2150, then holding up-right. The exit check below fires after 2220, so the
                // dream ends about 220 counts after the trade.
                SessionCounter = 2000;
                // A second pearl is added to the room's entity list only, without being realized,
                // and is used as the larger payment.
                DataPearl.AbstractDataPearl abstractDataPearl = new DataPearl.AbstractDataPearl(game.world, AbstractPhysicalObject.AbstractObjectType.DataPearl, null,
                    focusPlayer.abstractCreature.pos, game.GetNewID(), focusPlayer.abstractCreature.pos.room, 0, null,
                    DataPearl.AbstractDataPearl.DataPearlType.Misc);
                focusPlayer.room.abstractRoom.AddEntity(abstractDataPearl);
                // Takes the first ScavengerOutpost among the room's drawable objects and credits
                // it twice: the real pearl with 10 and the extra pearl with 100. If the room has
                // no outpost, First throws.
                ScavengerOutpost so = focusPlayer.room.drawableObjects.Where(i => i is ScavengerOutpost).First() as ScavengerOutpost;
                so.FeeRecieved(focusPlayer, pearl.AbstractPearl, 10);
                so.FeeRecieved(focusPlayer, abstractDataPearl, 100);
            }
            
            if(SessionCounter > 2220)
            {
                game.ExitGame(false, false);
            }
        }

        /// <summary>
        /// Pup dream: a pup is spawned, one shortcut is locked, the scripted walk runs, and the
        /// dream ends when the player reaches room CC_A02.
        /// </summary>
        private void UpdateDream1()
        {
            // Checked before setup on every update, so reaching CC_A02 ends the dream at any
            // point.
            if(focusPlayer?.room != null && focusPlayer.room.abstractRoom.name == "CC_A02") game.ExitGame(false, false);
            if(!dreamInit && focusPlayer?.room != null && focusPlayer.room.fullyLoaded && focusPlayer.room.ReadyForPlayer && !focusPlayer.inShortcut)
            {
                AbstractCreature pup = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC), null, new WorldCoordinate(focusPlayer.abstractCreature.pos.room, 17, 24,-1), game.GetNewID());
                pup.ID.altSeed = -10;
                focusPlayer.room.abstractRoom.AddEntity(pup);
                pup.RealizeInRoom();
                dreamInit = true;
                focusPlayer.standing = true;
                // Only the shortcut at tile (15,3) is locked, so the player can still leave
                // through the other shortcuts.
                focusPlayer.room.lockedShortcuts.Add(new IntVector2(15, 3));
                Plugin.Log("Dream 1 init");
            }
            // After count 190 the controller is removed. DreamController1's final idle phase
            // starts at 190, so it applies for at most that one count. This check reads
            // focusPlayer.room without a null guard.
            if(SessionCounter > 190)
            {
                if(focusPlayer.controller!=null) focusPlayer.controller = null;
            }
        }

        /// <summary>
        /// Spawns the dreamer for each index in the room FirstRoom named, attaches the scripted
        /// controller and adds the extra creatures. The UpdateDreamN setups wait for this player's
        /// room to be loaded.
        /// </summary>
        public override void PostFirstRoomRealized()
        {
            switch (dreamIndex)
            {
                case 1:
                    focusPlayer = SpawnPlayerInRoom("CC_A16", new IntVector2(15, 7), SlugcatStats.Name.Red).realizedCreature as Player;
                    focusPlayer.controller = new DreamController1(this);
                    break;
                case 2:
                    focusPlayer = SpawnPlayerInRoom("GW_C11", new IntVector2(11, 17), SlugcatStats.Name.Red).realizedCreature as Player;
                    focusPlayer.controller = new DreamController2(this);
                    // Five scavengers are added to GW_C11 at the same tile as abstract entities
                    // only; no realize call is made here.
                    int scavengerRoom = game.world.GetAbstractRoom("GW_C11").index;
                    for (int i = 0; i < 5; i++)
                    {
                        AbstractCreature abstractCreature = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Scavenger), null, new WorldCoordinate(scavengerRoom, 64, 2, -1), game.GetNewID());
                        game.world.GetAbstractRoom(scavengerRoom).AddEntity(abstractCreature);
                    }
                    break;
                case 3:
                    focusPlayer = SpawnPlayerInRoom("SB_D03", new IntVector2(182, 18), SlugcatStats.Name.Red).realizedCreature as Player;
                    focusPlayer.controller = new DreamController3(this);
                    // A second slugcat is built by hand as a pup with a Night PlayerState and
                    // registered with AddPlayer. The camera follows it, and it replaces Red as
                    // focusPlayer, so the UpdateDream3 checks apply to the pup while Red keeps
                    // DreamController3.
                    AbstractCreature pup = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate("Slugcat"), null, new WorldCoordinate(game.world.GetAbstractRoom("SB_D03").index, 184, 18, -1), new EntityID(-1, 0));
                    game.cameras[0].followAbstractCreature = pup;
                    pup.state = new PlayerState(pup, 0, SlugcatStats.Name.Night, false);
                    (pup.state as PlayerState).isPup = true;
                    game.world.GetAbstractRoom("SB_D03").AddEntity(pup);
                    pup.RealizeInRoom();
                    AddPlayer(pup);
                    focusPlayer = pup.realizedCreature as Player;
                    break;
                case 4:
                    // The player enters through shortcut 2, and every shortcut in its room is
                    // locked here as well as during the UpdateDream4 setup.
                    focusPlayer = SpawnPlayerInShortCut("SB_I01", 2).realizedCreature as Player;
                    foreach (IntVector2 vector in focusPlayer.room.shortcutsIndex)
                        focusPlayer.room.lockedShortcuts.Add(vector);
                    // Three black lizards are spawned at these tiles and added to the room only in
                    // abstract form.
                    IntVector2[] lizardTiles =
                    {
                        new IntVector2(67,108),
                        new IntVector2(84,100),
                        new IntVector2(98,114)
                    };
                    int lizardRoom = game.world.GetAbstractRoom("SB_I01").index;
                    for(int i =0; i < 3; i++)
                    {
                        AbstractCreature cc = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.BlackLizard), null, new WorldCoordinate(lizardRoom, lizardTiles[i].x, lizardTiles[i].y, -1), game.GetNewID());
                        game.world.GetAbstractRoom(lizardRoom).AddEntity(cc);
                    }
                    break;
                case 5:
                    // Dream 5 uses the overload without a character name and attaches no
                    // controller.
                    focusPlayer = SpawnPlayerInRoom("SB_A12", new IntVector2(16, 8)).realizedCreature as Player;
                    break;
            }
        }

        /// <summary>
        /// Base for scripted input: each subclass returns a fixed InputPackage chosen by comparing
        /// the session's SessionCounter against offsets from Start.
        /// </summary>
        public class BaseDreamController : Player.PlayerController
        {
            public DarknessDreamSession session;
            /// <summary>
            /// Counter value that the input timelines are measured from.
            /// </summary>
            public const int Start = 130;
            public BaseDreamController(DarknessDreamSession session)
            {
                this.session = session;
            }
        }

        /// <summary>
        /// For counts below 190 it holds up (both early branches give the same input), and after
        /// that it holds left.
        /// </summary>
        public class DreamController3 : BaseDreamController
        {
            public DreamController3(DarknessDreamSession session) : base(session){}

            public override Player.InputPackage GetInput()
            {
                if (session.SessionCounter < Start + 20)
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, 1, false, false, false, false, false);
                }
                else if (session.SessionCounter < Start + 60)
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, 1, false, false, false, false, false);
                }
                else
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, -1, 0,false, false, false, false, false);
                }
            }
        }

        /// <summary>
        /// Timeline: idle below 150, up from 150 to 189, then idle again. UpdateDream1 removes this
        /// controller once the count passes 190.
        /// </summary>
        public class DreamController1 : BaseDreamController
        {
            public DreamController1(DarknessDreamSession session) : base(session) { }

            public override Player.InputPackage GetInput()
            {
                if (session.SessionCounter < Start + 20)
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, 0, false, false, false, false, false);
                }
                else if (session.SessionCounter < Start+60)
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, 1, false, false, false, false, false);
                }
                else
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, 0, false, false, false, false, false);
                }
            }
        }

        /// <summary>
        /// Timeline with Start at 130: idle below 130, right for 130 to 134, idle to 169, up for
        /// 170 to 189, right for 190 to 359, then the two short action phases below, then idle up
        /// to 2149.
        /// </summary>
        public class DreamController2 : BaseDreamController
        {
            public DreamController2(DarknessDreamSession session) : base(session) { }

            public override Player.InputPackage GetInput()
            {
                if(session.SessionCounter < Start)
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, 0, false, false, false, false, false);
                }
                else if (session.SessionCounter < Start + 5)
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 1, 0 , false, false, false, false, false);
                }
                else if (session.SessionCounter < Start + 40)
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, 0, false, false, false, false, false);
                }
                else if (session.SessionCounter < Start + 60)
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, 1, false, false, false, false, false);
                }
                else if (session.SessionCounter < Start + 230)
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 1, 0, false, false, false, false, false);
                }
                else if (session.SessionCounter < Start + 240)
                {
                    // For counts 360 to 369 the second boolean is set; in the game's InputPackage
                    // order that is throw, after jump.
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, 0, false, true, false, false, false);
                }
                else if (session.SessionCounter < Start + 250)
                {
                    // Down is held for counts 370 to 379.
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, -1, false, false, false, false, false);
                }
                else if (session.SessionCounter < Start + 2020)
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, 0, false, false, false, false, false);
                }
                else if (session.SessionCounter < Start + 2160)
                {
                    // Counts 2150 to 2289 hold up-right. These are reached after UpdateDream2
                    // jumps the counter to 2000.
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 1, 1, false, false, false, false, false);
                }
                else if (session.SessionCounter < Start + 2300)
                {
                    // From 2290 to 2429 up-right is held and jump is pressed at random about half
                    // the time; later counts give idle input.
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 1, 1, UnityEngine.Random.value < 0.5, false, false, false, false);
                }
                else
                {
                    return new Player.InputPackage(false, Options.ControlSetup.Preset.None, 0, 0, false, false, false, false, false);
                }
            }
        }

    }
}
