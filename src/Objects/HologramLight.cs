/*
 * Draws one white quad through the DarknessNoiseGridBase shader, centred on a Dark player's main
 * body chunk, in the camera's Water container and coloured by the edgeColor option. The player is
 * held only weakly. Once it is gone or slated for deletion, Update destroys the light and
 * DrawSprites takes its sprite out of its container.
 */
using System;
using UnityEngine;

namespace Darkness.Objects;

/// <summary>
/// The light around a Dark player, drawn as a noise light is drawn; Muti scales its size.
/// </summary>
public class HologramLight : CosmeticSprite
{
    private const float Radius = 400f;

    private readonly WeakReference<Player> playerRef;

    public float Muti = 0.4f;

    public HologramLight(Player player)
    {
        playerRef = new WeakReference<Player>(player);
        room = player.room;
    }

    public override void Update(bool eu)
    {
        if (!playerRef.TryGetTarget(out var player) || player.slatedForDeletetion)
        {
            Destroy();
            return;
        }
        base.Update(eu);
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[1];
        sLeaser.sprites[0] = new FSprite("Futile_White", true)
        { shader = rCam.game.rainWorld.Shaders["DarknessNoiseGridBase"] };
        AddToContainer(sLeaser, rCam, rCam.ReturnFContainer("Water"));
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        if (!playerRef.TryGetTarget(out var player) || slatedForDeletetion)
        {
            sLeaser.RemoveAllSpritesFromContainer();
            slatedForDeletetion = true;
            return;
        }
        base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        // The sprite stays in the room but is hidden whenever the camera drawing it follows
        // anything other than a Dark player.
        sLeaser.sprites[0].isVisible = rCam.followAbstractCreature?.realizedCreature is Player followed
            && followed.slugcatStats.name == Plugin.Dark;
        sLeaser.sprites[0].color = Plugin.options.edgeColor.Value;
        // With the default Muti of 0.4, each side is 400 × 0.4 = 160.
        sLeaser.sprites[0].width = Radius * Muti;
        sLeaser.sprites[0].height = Radius * Muti;
        sLeaser.sprites[0].SetPosition(player.mainBodyChunk.pos - camPos);
    }
}
