/*
 * Checks the registered Darkness options: default key binds and values, the two tabs built by
 * Initialize, and the rule in Update that keeps the light checkbox off and greyed while darkness
 * is on. Also checks that GetKey on a bound key name follows the keys held in Input.
 */
using System.Linq;
using Darkness.Option;
using Menu.Remix.MixedUI;
using MixedUIEx;
using UnityEngine;
using Xunit;

public class OptionsTests
{
    [Fact]
    public void TheOptionsPageHasItsDefaultsTabsAndRules()
    {
        var oi = (DarknessOptions)MachineConnector.GetRegisteredOI("darkness");
        Assert.Equal("LeftControl", oi.brightenKey[0].Value);
        Assert.All(oi.brightenKey.Skip(1).Concat(oi.craftingKey), k => Assert.Equal("None", k.Value));
        Assert.Equal((false, false, 250f, true), (oi.colorFollowCreature.Value, oi.enableLight.Value, oi.moveRad.Value, oi.enableDark.Value));
        // The default edge colour is (0.87, 0.72, 0.35).
        Assert.Equal(new Color(0.87f, 0.72f, 0.35f), oi.edgeColor.Value);

        oi.Initialize();
        Assert.Equal(new[] { "KeyBinds", "Options" }, oi.Tabs.Select(t => t.name));
        var binders = oi.Tabs[0].items.OfType<OpKeyBinderEx>().ToList();
        Assert.Equal(8, binders.Count);
        Assert.Equal(OpKeyBinder.BindController.Controller4, binders[7].bindController);
        var boxes = oi.Tabs[1].items.OfType<OpCheckBox>().ToList();
        UIconfig Box(ConfigurableBase c) => boxes.Single(b => b.cfg == c);

        // With darkness on, Update resets the light box to false, greys it out and writes false
        // back to the config, even though both were set to true.
        oi.enableLight.Value = true;
        Box(oi.enableLight).value = "true";
        oi.Update();
        Assert.Equal(("false", true, false), (Box(oi.enableLight).value, Box(oi.enableLight).greyedOut, oi.enableLight.Value));

        // Once darkness is unticked the light box becomes usable again, and ticking colour-follow
        // shows the object edge colour label.
        Box(oi.enableDark).value = "false";
        Box(oi.colorFollowCreature).value = "true";
        oi.Update();
        Assert.False(Box(oi.enableLight).greyedOut);
        Assert.Contains(oi.Tabs[1].items.OfType<OpLabel>(), l => l.text == "Edge Color (for Object)");
    }

    [Fact]
    public void GetKeyIsTrueOnlyWhileTheBoundKeyIsHeld()
    {
        var oi = (DarknessOptions)MachineConnector.GetRegisteredOI("darkness");
        oi.craftingKey[0].Value = "C";
        Assert.False(oi.craftingKey[0].Value.GetKey());
        Input.held.Add(KeyCode.C);
        // The key counts only while it is in Input.held. An unbound "None" key stays false.
        Assert.True(oi.craftingKey[0].Value.GetKey());
        Assert.False(oi.craftingKey[1].Value.GetKey());
        // The held key and the binding are reset because every test runs against the same game,
        // one test at a time.
        Input.held.Clear();
        oi.craftingKey[0].Value = "None";
    }
}
