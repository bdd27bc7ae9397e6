/*
 * Defines the mod's Remix settings: per-player keys to brighten the map and to craft spears, and
 * options for a light around the cat, realistic mode, a creature moving light radius, an edge
 * color and color following. The constructor binds every configurable to the config, Initialize
 * lays out two tabs whose widgets edit them, and Update ties the widgets together, forcing the
 * light option off and greyed out while realistic mode is ticked and retitling the edge color
 * label.
 */
using BepInEx.Logging;
using Menu.Remix.MixedUI;
using MixedUIEx;
using System;
using UnityEngine;

namespace Darkness.Option;

public class DarknessOptions : OptionInterface
{
    /// <summary>
    /// One slot per player, index 0 to 3, bound in Initialize to controllers 1 to 4.
    /// </summary>
    public Configurable<string>[] brightenKey = new Configurable<string>[4];
    public Configurable<string>[] craftingKey = new Configurable<string>[4];

    public DarknessOptions()
    {
        for (int i = 0; i < 4; i++)
        {
            // Player one's brighten key defaults to LeftControl and the rest to None; keys are
            // stored as KeyCode names.
            brightenKey[i] = config.Bind($"BrightenKey{i}", i == 0 ? KeyCode.LeftControl.ToString() : KeyCode.None.ToString());
            craftingKey[i] = config.Bind($"CraftingKey{i}", KeyCode.None.ToString());
        }
        colorFollowCreature = config.Bind("ColorFollowCreature", false);
        enableLight = config.Bind("EnableLight", false);
        moveRad = config.Bind("MoveRad", 250f);
        enableDark = config.Bind("EnableDark", true);
        edgeColor = config.Bind("EdgeColor", new Color(0.87f, 0.72f, 0.35f));
    }

    OpTab tab1;
    OpTab tab2;

    OpKeyBinderEx[] brightenKeyUI = new OpKeyBinderEx[4];
    OpKeyBinderEx[] craftingKeyUI = new OpKeyBinderEx[4];

    OpCheckBox enableLightUI;

    OpCheckBox enableDarkUI;

    OpCheckBox colorFollowCreatureUI;

    OpColorPicker edgeColorUI;

    OpLabel edgeColorLabel;

    public override void Initialize()
    {
        base.Initialize();
        tab1 = new OpTab(this, Translate("KeyBinds"));
        tab2 = new OpTab(this, Translate("Options"));

        Tabs = new OpTab[] { tab1, tab2 };

        tab1.AddItems(

            new OpLabel(10, 540, Translate("Darkness"), true)
            {
                alignment = FLabelAlignment.Left
            },

            new OpLabel(35, 520, Translate("version 1.1.0"), false)
            {
                alignment = FLabelAlignment.Left
            }
        );

        tab2.AddItems(
            new OpLabel(10, 540, Translate("Darkness"), true)
            {
                alignment = FLabelAlignment.Left
            },

            new OpLabel(35, 520, Translate("version 1.1.0"), false)
            {
                alignment = FLabelAlignment.Left
            }
        );

        // Row counter in steps of 40 units: a widget sits at 430 minus num times 40, so -0.5 puts
        // the first row at 450 and each num++ moves down one row.
        float num = -0.5f;

        // The frame's bottom sits 3.25 rows below the current row: with num at -0.5 its y is 450 -
        // 2.75*40 = 340, and with height 200 it reaches 540.
        tab1.AddItems(
            new OpRect(new Vector2(20, 450 - (num + 1 + 2 + 0.25f) * 40), new Vector2(560, 200), 0.3f)
            );

        for (int i = 0; i < 4; i++)
        {
            // Enum.Parse turns i into Controller1 to Controller4. The binder reads num before the
            // label's num++, so both share a row.
            brightenKeyUI[i] = new OpKeyBinderEx(brightenKey[i], new Vector2(270, 430 - num * 40), new Vector2(250, 20), (OpKeyBinder.BindController)Enum.Parse(typeof(OpKeyBinder.BindController), $"Controller{i + 1}"));

            tab1.AddItems(            
                new OpLabel(new Vector2(60, 430 - (num++) * 40), new Vector2(200, 24), Translate("Key to brighten map (Player") + $" {i + 1})", FLabelAlignment.Left),
                brightenKeyUI[i]
                );
        }

        // The four rows leave num at 3.5; adding 2 skips two rows, so the crafting rows start at
        // 5.5, which is y 210.
        num += 2;

        tab1.AddItems(
            new OpRect(new Vector2(20, 450 - (num + 1 + 2 + 0.25f) * 40), new Vector2(560, 200), 0.3f)
            );

        for (int i = 0; i < 4; i++)
        {
            craftingKeyUI[i] = new OpKeyBinderEx(craftingKey[i], new Vector2(270, 430 - num * 40), new Vector2(250, 20), (OpKeyBinder.BindController)Enum.Parse(typeof(OpKeyBinder.BindController), $"Controller{i + 1}"));

            tab1.AddItems(
                new OpLabel(new Vector2(60, 430 - (num++) * 40), new Vector2(200, 24), Translate("Key to crafting spear (Player") + $" {i + 1})", FLabelAlignment.Left),
                craftingKeyUI[i]
                );
        }

        num = -0.5f;
        tab2.AddItems(
            new OpLabel(new Vector2(30, 440 - num * 40), new Vector2(200, 24), Translate("Light around cat"), FLabelAlignment.Left),
            enableLightUI = new OpCheckBox(enableLight, new Vector2(220, 430 - (num++) * 40))
            );

        // Built before the label's num++ so it shares the label's row; the bound default of 250
        // lies within its 0 to 600 range.
        OpFloatSlider opFloatSlider = new(moveRad, new Vector2(220, 430 - num * 40), 200)
        {
            max = 600,
            min = 0
        };

        tab2.AddItems(
            new OpLabel(new Vector2(30, 440 - (num++) * 40), new Vector2(200, 24), Translate("Creature moving light radius"), FLabelAlignment.Left),
            opFloatSlider
            );

        tab2.AddItems(
            new OpLabel(new Vector2(30, 440 - num * 40), new Vector2(200, 24), Translate("Realistic mode"), FLabelAlignment.Left),
            enableDarkUI = new OpCheckBox(enableDark, new Vector2(220, 430 - (num++) * 40))
            );

        // num is 2.5 after three rows, so 1.5 more puts the label at y 280 and the picker, shifted
        // two further rows, at 190.
        num += 1.5f;

        tab2.AddItems(
            edgeColorLabel = new OpLabel(new Vector2(30, 440 - num * 40), new Vector2(200, 24), Translate("Edge Color"), FLabelAlignment.Left),
            edgeColorUI = new OpColorPicker(edgeColor, new Vector2(220, 430 - ((num++) + 2) * 40))
        );

        // After the ++ num is 5, and 2.5 more puts the last row at 7.5, which is y 140 for its
        // label.
        num += 2.5f;

        tab2.AddItems(

            new OpLabel(new Vector2(30, 440 - num * 40), new Vector2(200, 24), Translate("Color follow creature"), FLabelAlignment.Left),
            colorFollowCreatureUI = new OpCheckBox(colorFollowCreature, new Vector2(220, 430 - (num++) * 40))
            );
    }

    public override void Update()
    {
        base.Update();

        // Reads the checkbox's string value rather than the saved configurable, so the light
        // option is switched off as soon as realistic mode is ticked in the menu.
        if (bool.Parse(enableDarkUI.value))
        {
            enableLightUI.value = "false";
            enableLight.Value = false;
        }

        enableLightUI.greyedOut = bool.Parse(enableDarkUI.value);

        // The label names the object when colors follow creatures, and is translated again on each
        // update.
        edgeColorLabel.text = Translate(bool.Parse(colorFollowCreatureUI.value) ? "Edge Color (for Object)" : "Edge Color");
    }

    public Configurable<bool> enableLight;
    public Configurable<float> moveRad;
    public Configurable<bool> enableDark;
    public Configurable<Color> edgeColor;
    public Configurable<bool> colorFollowCreature;
}
