/*
 * Checks that the start log shows both other mods were patched, and that the main menu gains a
 * single label naming Nutils 1.1 only when an active Nutils reports version 1.0.2.
 */
using System.Linq;
using Xunit;

public class ModFixerTests
{
    [Fact]
    public void BothModsAreMendedAndAnOldNutilsIsShown()
    {
        Assert.Contains("Emeralds Remix Fixer apply", Host.StartLog);
        Assert.Contains("Unshackled Co-op Fixer apply", Host.StartLog);

        Assert.Empty(new Menu.MainMenu(Host.Rw.processManager, false).container.children);
        ModManager.ActiveMods.Add(new ModManager.Mod { id = "nutils", version = "1.0.2" });
        var label = new Menu.MainMenu(Host.Rw.processManager, false).container.children.OfType<FLabel>().Single();
        // The fake Nutils entry is removed again because every test shares the one started game.
        ModManager.ActiveMods.RemoveAt(ModManager.ActiveMods.Count - 1);
        Assert.Contains("Nutils 1.1", label.text);
    }
}
