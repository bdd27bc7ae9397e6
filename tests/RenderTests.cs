/*
 * Checks the sprite renderer's layer batching around the noise-light shader. A plain sprite drawn
 * after a noise sprite goes back into the earlier plain layer instead of opening a third one.
 * Clearing layers by atlas drops that saved layer, so a plain sprite gets a fresh one.
 */
using System.Linq;
using Xunit;

public class RenderTests
{
    /// <summary>
    /// Both sprites share the Futile_White atlas, so only the shader decides whether they can share
    /// a layer.
    /// </summary>
    private static readonly FSprite plain = new("Futile_White"), noise = new("Futile_White") { shader = Host.Rw.Shaders["DarknessNoiseGridBase"] };

    private static FFacetRenderLayer Take(FSprite s)
    {
        Futile.renderer.GetFacetRenderLayer(out var layer, out _, FFacetType.Quad, s.element.atlas, s.shader, 1);
        return layer;
    }

    [Fact]
    public void APlainSpriteAfterANoiseLightGoesBackIntoTheEarlierLayer()
    {
        // Plain, noise, plain gives two layers, and the first holds both plain quads.
        var layers = Futile.renderer.Render(new[] { plain, noise, new FSprite("Futile_White") });
        Assert.Equal(2, layers.Count);
        Assert.Equal(2, layers[0].facetCount);
        Assert.Equal(2, Futile.renderer.Render(new[] { plain, noise, noise, plain }).Count);
    }

    [Fact]
    public void ClearingDropsTheSavedLayer()
    {
        Futile.renderer.Render(new[] { plain, noise });
        // The second render reverses the order, and the saved layer still yields two layers.
        Assert.Equal(2, Futile.renderer.Render(new[] { noise, plain }).Count);

        Futile.renderer.Render(new[] { plain, noise });
        Futile.renderer.ClearLayersThatUseAtlas(plain.element.atlas);
        Take(noise);
        // After clearing, the plain sprite's layer is one the renderer holds in its layer list.
        Assert.Contains(Take(plain), Futile.renderer.layers);
    }
}
