// The host's part: the stand-in game starts with the Darkness mod active, then a short Dark story runs and its log is printed.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RWCustom;
using UnityEngine;

// Climbs from the build output folder through its parents until one holds mod/assets. The mod path
// is that folder's mod subfolder, while Darkness.dll is loaded from the output folder.
string root = AppContext.BaseDirectory;
while (!Directory.Exists(Path.Combine(root, "mod", "assets"))) root = Path.GetDirectoryName(root);
var mod = new ModManager.Mod { id = "darkness", version = "1.1.0", path = Path.Combine(root, "mod"), assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "Darkness.dll")) };
// Constructing the game records the mod as active and runs OnEnable on each [BepInPlugin] class in
// its assembly, before any world or room exists.
var rainWorld = new RainWorld(mod);

Texture2D Palette(float shade)
{
    var texture = new Texture2D(32, 16);
    for (int x = 0; x < 32; x++)
        for (int y = 0; y < 16; y++) texture.SetPixel(x, y, new Color(shade, shade, shade));
    return texture;
}
// Uniform greys in the 32 by 16 shape that LoadPalette copies pixel by pixel: palette 0 is light
// and palette 10 is near black.
rainWorld.palettes[0] = Palette(0.6f);
rainWorld.palettes[10] = Palette(0.05f);
rainWorld.worldRooms = () => new[] { new AbstractRoom("SU_A01", new[] { new IntVector2(2, 2) }, new RoomSettings()) };

var game = new RainWorldGame(rainWorld.processManager, new SlugcatStats.Name("darkness"));
var player = game.SpawnPlayer("SU_A01", new IntVector2(5, 5));
var fly = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Fly), null, new WorldCoordinate(0, 12, 5, -1), game.GetNewID());
game.world.GetAbstractRoom(0).AddEntity(fly);
fly.RealizeInRoom();
// Each update advances the main loop by 1/40 s, so the 40 frames make one second of play, with the
// fly's noise raised at frame 10.
for (int frame = 0; frame < 40; frame++)
{
    if (frame == 10) fly.realizedCreature.room.InGameNoise(new Noise.InGameNoise(fly.realizedCreature.firstChunk.pos, 150f, fly.realizedCreature, 1f));
    rainWorld.Update();
}
Console.WriteLine($"Frame 40: {player.realizedCreature.room.updateList.Count(o => o.GetType().Name == "NoiseLight")} noise light(s) in {player.realizedCreature.room.abstractRoom.name}, level art visible: {game.cameras[0].levelGraphic.isVisible}");
