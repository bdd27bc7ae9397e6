/*
 * A spear that draws as one sprite from the "texture/DarkSpear" element, tinted each frame with
 * its color, and that multiplies its spearDamageBonus by eight before handing each hit to the base
 * spear.
 */
using RWCustom;
using UnityEngine;

namespace Darkness.Objects;

internal class DarkSpear : Spear
{
    public DarkSpear(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world)
    {
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[1];
        sLeaser.sprites[0] = new FSprite("texture/DarkSpear");
        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        // While blink is above zero, each frame has an even chance of using the blink color, so
        // the sprite flickers.
        Color color = (blink > 0 && UnityEngine.Random.value < 0.5f) ? blinkColor : this.color;
        sLeaser.sprites[0].color = color;
    }

    public override bool HitSomething(SharedPhysics.CollisionResult result, bool eu)
    {
        spearDamageBonus *= 8;
        return base.HitSomething(result, eu);
    }
}
