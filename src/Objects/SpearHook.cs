/*
 * Keeps a dark flag per AbstractSpear in a weak table and acts on it. Hooks on three spear
 * constructors add a false entry, Realize turns a spear flagged dark into a DarkSpear, ToString
 * appends the flag to the spear's save text and the save parser reads it back, and two Violence
 * hooks give the throwing Player one food when a dark spear kills. OnModsInit has to run first,
 * since it creates the table every other method uses, and SetDarkForSpear and RemoveDarkForSpear
 * change the flag from outside.
 */
using Mono.Cecil.Cil;
using MonoMod.Cil;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Darkness.Objects;

internal static class SpearHook
{

    /// <summary>
    /// Keys are held weakly, so an entry disappears with its spear and the table never keeps a
    /// spear alive.
    /// </summary>
    static ConditionalWeakTable<AbstractSpear, Data> datas;
    /// <summary>
    /// called onmodinit
    /// </summary>
    public static void OnModsInit()
    {
        datas = new ConditionalWeakTable<AbstractSpear, Data>();
        IL.AbstractSpear.ToString += AbstractSpear_ToStringIL;
        IL.SaveState.AbstractPhysicalObjectFromString += SaveState_AbstractPhysicalObjectFromStringIL;
        On.AbstractPhysicalObject.Realize += AbstractPhysicalObject_Realize;
        On.Creature.Violence += Creature_Violence;
        On.Lizard.Violence += Lizard_Violence;
        // Each of the three constructor overloads is hooked, so a spear gets an entry whichever of
        // them built it.
        On.AbstractSpear.ctor_World_Spear_WorldCoordinate_EntityID_bool += AbstractSpear_ctor_World_Spear_WorldCoordinate_EntityID_bool;
        On.AbstractSpear.ctor_World_Spear_WorldCoordinate_EntityID_bool_float += AbstractSpear_ctor_World_Spear_WorldCoordinate_EntityID_bool_float;
        On.AbstractSpear.ctor_World_Spear_WorldCoordinate_EntityID_bool_bool += AbstractSpear_ctor_World_Spear_WorldCoordinate_EntityID_bool_bool;
        Plugin.Log("Spear Hook inited!");
    }

    private static void Lizard_Violence(On.Lizard.orig_Violence orig, Lizard self, BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos onAppendagePos, Creature.DamageType type, float damage, float stunBonus)
    {
        // Health is sampled before the original runs, so food comes only on the hit that takes it
        // from above zero to below zero, e.g. 0.4 to -0.1; a hit ending at exactly 0 gives none.
        bool alive = self.LizardState.health > 0f;
        orig(self, source, directionAndMomentum, hitChunk, onAppendagePos, type, damage, stunBonus);
        if (alive && self.LizardState.health < 0f)
        {
            // The hit must come from a Spear thrown by a Player and flagged dark; a null source or
            // a spear without an entry gives nothing.
            if (source?.owner is Spear spear && spear.thrownBy is Player player && datas.TryGetValue(spear.abstractSpear, out var data) && data.isDark)
            {
                player.AddFood(1);
            }
        }

    }

    private static void Creature_Violence(On.Creature.orig_Violence orig, Creature self, BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, Creature.DamageType type, float damage, float stunBonus)
    {
        // Comparing dead before and after the original means only the killing hit pays, not later
        // hits on a corpse.
        bool alive = !self.dead;
        orig(self, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
        if (alive && self.dead)
        {
            if (source?.owner is Spear spear && spear.thrownBy is Player player && datas.TryGetValue(spear.abstractSpear, out var data) && data.isDark)
                player.AddFood(1);
        }
    }

    private static void AbstractPhysicalObject_Realize(On.AbstractPhysicalObject.orig_Realize orig, AbstractPhysicalObject self)
    {
        // An object already realized is kept, and neither DarkSpear nor the original runs.
        if (self.realizedObject != null)
            return;

        if (self.type == AbstractPhysicalObject.AbstractObjectType.Spear)
        {
            // Only spears with an entry whose flag is true skip the original; spears without an
            // entry or with the flag false realize normally.
            if (datas.TryGetValue(self as AbstractSpear, out var data))
            {
                if (data.isDark)
                {
                    self.realizedObject = new DarkSpear(self, self.world);
                    return;
                }
            }
        }
        orig(self);
    }

    private static void SaveState_AbstractPhysicalObjectFromStringIL(ILContext il)
    {
        try
        {
            ILCursor c = new(il);
            // Inserts just after the needle store and the next field index being set. Local 0 is
            // taken as the split save text, local 5 as the object, and local 6 as the next field
            // index. The match and these local slots depend on the game's IL layout, and a
            // mismatch is only logged.
            c.GotoNext(MoveType.After,
                i => i.MatchStfld<AbstractSpear>("needle"),
                i => i.MatchLdcI4(9),
                i => i.MatchStloc(6)
                );
            c.Emit(OpCodes.Ldloc_0);
            c.Emit(OpCodes.Ldloc_S, (byte)5);
            c.Emit(OpCodes.Ldloc_S, (byte)6);
            c.EmitDelegate((string[] text,AbstractPhysicalObject apo,int index) =>
            {
                // Only an existing entry is updated; without one the flag stays unset and the
                // spear later realizes as a plain spear.
                if (apo is AbstractSpear spear)
                {
                    // The first field from the index on that contains "D" is the flag, written
                    // before any custom data. Only the exact value "1D" marks a spear dark.
                    for (int i = index; i < text.Length; i++)
                    {
                        // For example "1D" sets the flag, "0D" clears it, and if no field contains
                        // D the entry keeps its value.
                        if (text[i].Contains("D") && datas.TryGetValue(spear, out var data))
                        {
                            data.isDark = (text[i] == "1D");
                            break;
                        }
                    }
                }
                return apo;
            });
            // Stores the object back into local 5, leaving the stack as it was.
            c.Emit(OpCodes.Stloc_S, (byte)5);
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }
    }

    private static void AbstractSpear_ToStringIL(ILContext il)
    {
        try
        {
            ILCursor c = new(il);
            // The match is where this and local 0, the built save text, are passed to
            // SetCustomData; the inserted code rewrites local 0 first so SetCustomData receives
            // the text with the flag.
            c.GotoNext(MoveType.Before,
                i => i.MatchLdarg(0),
                i => i.MatchLdloc(0),
                i => i.MatchCall<SaveState>("SetCustomData"));
            c.Emit(OpCodes.Ldarg_0);
            c.Emit(OpCodes.Ldloc_0);
            c.EmitDelegate((AbstractSpear spear, string text) =>
            {
                if (datas.TryGetValue(spear, out var data))
                {
                    // A dark spear gets "<oA>1D" appended and any other spear with an entry
                    // "<oA>0D"; a spear with no entry gets nothing.
                    text += string.Format(System.Globalization.CultureInfo.InvariantCulture, "<oA>{0}D", data.isDark ? "1" : "0");
                }
                return text;
            });
            c.Emit(OpCodes.Stloc_0);
        }
        catch (Exception e)
        {
            // If the match fails the exception is logged and ToString stays as it was, so flags
            // are not saved.
            Debug.LogException(e);
        }
    }

    private static void AbstractSpear_ctor_World_Spear_WorldCoordinate_EntityID_bool(On.AbstractSpear.orig_ctor_World_Spear_WorldCoordinate_EntityID_bool orig, AbstractSpear self, World world, Spear realizedObject, WorldCoordinate pos, EntityID ID, bool explosive)
    {
        orig(self, world, realizedObject, pos, ID, explosive);
        TryAdd(self);
    }

    private static void AbstractSpear_ctor_World_Spear_WorldCoordinate_EntityID_bool_bool(On.AbstractSpear.orig_ctor_World_Spear_WorldCoordinate_EntityID_bool_bool orig, AbstractSpear self, World world, Spear realizedObject, WorldCoordinate pos, EntityID ID, bool explosive, bool electric)
    {
        orig(self, world, realizedObject, pos, ID, explosive, electric);
        TryAdd(self);
    }

    private static void AbstractSpear_ctor_World_Spear_WorldCoordinate_EntityID_bool_float(On.AbstractSpear.orig_ctor_World_Spear_WorldCoordinate_EntityID_bool_float orig, AbstractSpear self, World world, Spear realizedObject, WorldCoordinate pos, EntityID ID, bool explosive, float hue)
    {
        orig(self, world, realizedObject, pos, ID, explosive, hue);
        TryAdd(self);
    }

    static void TryAdd(AbstractSpear spear)
    {
        // ConditionalWeakTable.Add throws on a key already present, and the check also keeps a
        // flag set earlier from being reset to false.
        if(!datas.TryGetValue(spear, out var data))
            datas.Add(spear, new Data()
            {
                isDark = false
            });
    }

    public static void SetDarkForSpear(AbstractSpear spear)
    {
        // GetOrCreateValue adds a default Data for a spear with no entry, so this works even on
        // spears the constructor hooks never saw.
        var data = datas.GetOrCreateValue(spear);
        data.isDark = true;
    }

    public static void RemoveDarkForSpear(AbstractSpear spear)
    {
        var data = datas.GetOrCreateValue(spear);
        data.isDark = false;
    }

    /// <summary>
    /// A class, so a Data taken from the table can be changed in place without adding it again.
    /// </summary>
    private class Data
    {
        public bool isDark = false;
    }
}
