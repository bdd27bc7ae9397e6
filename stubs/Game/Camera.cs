// Stand-in for the game's camera: palettes, sprite leasers, containers, level art and the HUD's karma meter.
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public struct RoomPalette
{
    public Color blackColor;
}

public class RoomCamera
{
    public class SpriteLeaser
    {
        public IDrawable drawableObject;
        public FSprite[] sprites;
        public bool deleteMeNextFrame;

        public SpriteLeaser(IDrawable obj, RoomCamera rCam)
        {
            drawableObject = obj;
            obj.InitiateSprites(this, rCam);
        }

        public void Update(float timeStacker, RoomCamera rCam, Vector2 camPos) => drawableObject.DrawSprites(this, rCam, timeStacker, camPos);

        public void RemoveAllSpritesFromContainer()
        {
            foreach (var s in sprites) s.RemoveFromContainer();
        }

        public void CleanSpritesAndRemove()
        {
            deleteMeNextFrame = true;
            RemoveAllSpritesFromContainer();
        }
    }

    public RainWorldGame game;
    public int cameraNumber, currentCameraPosition;
    public Room room;
    public AbstractCreature followAbstractCreature;
    public Texture2D paletteTexture = new(32, 8), fadeTexA, fadeTexB;
    public RoomPalette currentPalette;
    public Vector2 fadeCoord, pos;
    public float paletteBlend;
    public FSprite levelGraphic = new("Futile_White"), backgroundGraphic = new("Futile_White");
    public HUD.HUD hud = new();
    public ShortcutGraphics shortcutGraphics;
    public List<SpriteLeaser> spriteLeasers = new();
    public Dictionary<string, FContainer> containers = new();

    public RoomCamera(RainWorldGame game, int cameraNumber)
    {
        this.game = game;
        this.cameraNumber = cameraNumber;
        shortcutGraphics = new ShortcutGraphics(this);
        ReturnFContainer("Background").AddChild(backgroundGraphic);
        ReturnFContainer("Foreground").AddChild(levelGraphic);
    }

    /// <summary>
    /// Any name creates a new empty container here, while the game's camera has a fixed set of
    /// named layers.
    /// </summary>
    public FContainer ReturnFContainer(string layerName) => containers.TryGetValue(layerName, out var c) ? c : containers[layerName] = new FContainer();

    public void NewObjectInRoom(IDrawable obj) => spriteLeasers.Add(new SpriteLeaser(obj, this));

    /// <summary>A palette is host content: 32 wide, 16 high, its lower half the fade half.</summary>
    public void LoadPalette(int pal, ref Texture2D texture)
    {
        // This stub copies the host's texture for that number, whereas the game loads the palette
        // image from its asset folders.
        var source = Custom.rainWorld.palettes[pal];
        texture = new Texture2D(32, 16);
        for (int x = 0; x < 32; x++)
            for (int y = 0; y < 16; y++) texture.SetPixel(x, y, source.GetPixel(x, y));
    }

    public void ApplyEffectColorsToPaletteTexture(ref Texture2D texture, int color1, int color2)
    {
        if (game.rainWorld.effectColors.TryGetValue(color1, out var a)) texture.SetPixel(30, 4, a);
        if (game.rainWorld.effectColors.TryGetValue(color2, out var b)) texture.SetPixel(31, 4, b);
    }

    public void ChangeMainPalette(int palA)
    {
        LoadPalette(palA, ref fadeTexA);
        ApplyEffectColorsToPaletteTexture(ref fadeTexA, room.roomSettings.EffectColorA, room.roomSettings.EffectColorB);
        fadeTexB ??= fadeTexA;
        ApplyFade();
    }

    public void ChangeFadePalette(int palB, float blend)
    {
        LoadPalette(palB, ref fadeTexB);
        paletteBlend = blend;
        ApplyFade();
    }

    public void ChangeBothPalettes(int palA, int palB, float blend)
    {
        LoadPalette(palA, ref fadeTexA);
        ChangeFadePalette(palB, blend);
    }

    /// <summary>The palette texture's rows are palette A's upper half blended toward palette B's by paletteBlend.</summary>
    public void ApplyFade()
    {
        for (int x = 0; x < 32; x++)
            for (int y = 0; y < 8; y++) paletteTexture.SetPixel(x, y, Color.Lerp(fadeTexA.GetPixel(x, y + 8), fadeTexB.GetPixel(x, y + 8), paletteBlend));
        ApplyPalette();
    }

    /// <summary>
    /// Only the black colour is read here; the game fills the palette's other colours from the
    /// texture as well.
    /// </summary>
    public void ApplyPalette() => currentPalette.blackColor = paletteTexture.GetPixel(0, 7);

    public void ChangeRoom(Room newRoom, int cameraPosition)
    {
        foreach (var l in spriteLeasers) l.RemoveAllSpritesFromContainer();
        spriteLeasers.Clear();
        room = newRoom;
        currentCameraPosition = cameraPosition;
        foreach (var d in newRoom.drawableObjects) NewObjectInRoom(d);
        var settings = newRoom.roomSettings;
        if (settings.fadePalette == null) ChangeMainPalette(settings.Palette);
        else ChangeBothPalettes(settings.Palette, settings.fadePalette.palette, settings.fadePalette.fades[cameraPosition]);
    }

    public void ChangeCameraToPlayer(AbstractCreature cameraTarget) => followAbstractCreature = cameraTarget;

    /// <summary>The camera goes where the creature it follows goes.</summary>
    public void Update()
    {
        var followed = followAbstractCreature?.realizedCreature?.room;
        if (followed != null && followed != room) ChangeRoom(followed, 0);
    }

    public void DrawUpdate(float timeStacker, float timeSpeed)
    {
        foreach (var l in spriteLeasers.ToList())
        {
            l.Update(timeStacker, this, pos);
            if (l.deleteMeNextFrame) spriteLeasers.Remove(l);
        }
        shortcutGraphics.Draw(timeStacker, pos);
        Futile.renderer.Render(containers.Values.SelectMany(c => c.Sprites()));
    }
}

namespace HUD
{
    public class HUD
    {
        public KarmaMeter karmaMeter = new();
    }

    public class KarmaMeter
    {
        public IntVector2 displayKarma;
        public int scavDroppedTimer;
        public FSprite karmaSprite = new("Futile_White");
        public static string KarmaSymbolSprite(bool small, IntVector2 k) => (small ? "smallKarma" : "karma") + k.x + "-" + k.y;
    }
}
