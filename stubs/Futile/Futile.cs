// Stand-in for Futile: sprites, containers, the atlas manager and the renderer's layer batching.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Futile : MonoBehaviour
{
    public static Futile instance = new();
    public static FAtlasManager atlasManager = new();
    public static FRenderer renderer = new();
}

public class FAtlas
{
    public string name;
}

public class FAtlasElement
{
    public string name;
    public FAtlas atlas;
}

/// <summary>Knows Futile_White, the game's sprites that the mod names, and each loaded image.</summary>
public class FAtlasManager
{
    private readonly Dictionary<string, FAtlasElement> elements = new();
    private readonly FAtlas gameAtlas = new() { name = "Futile" };

    /// <summary>
    /// Only Futile_White and smallKarma0-4 through smallKarma9-9 exist from the start, and any
    /// other name throws until LoadImage adds it. In the game, its loaded atlases supply all of its
    /// sprites.
    /// </summary>
    public FAtlasManager()
    {
        Add("Futile_White", gameAtlas);
        for (int cap = 4; cap <= 9; cap++)
            for (int k = 0; k <= cap; k++)
                Add($"smallKarma{k}-{cap}", gameAtlas);
    }

    private void Add(string name, FAtlas atlas) => elements[name] = new FAtlasElement { name = name, atlas = atlas };

    public void LoadImage(string path)
    {
        if (!System.IO.File.Exists(AssetManager.ResolveFilePath(path + ".png"))) throw new System.IO.FileNotFoundException(path + ".png");
        Add(path, new FAtlas { name = path });
    }

    public FAtlasElement GetElementWithName(string name) => elements.TryGetValue(name, out var e) ? e : throw new Exception("Couldn't find element named '" + name + "'");
}

public class FShader
{
    public static readonly FShader Basic = new() { name = "Basic" };
    public static FShader defaultShader = Basic;
    public string name;
    /// <summary>
    /// The Unity shader passed in is dropped here, whereas in Futile the FShader wraps it for
    /// drawing.
    /// </summary>
    public static FShader CreateShader(string name, Shader shader) => new() { name = name };
}

public enum FLabelAlignment { Center, Left, Right }

public class FNode
{
    public float x, y, scale = 1f, alpha = 1f;
    public bool isVisible = true;
    public FContainer container;
    public void SetPosition(Vector2 pos) { x = pos.x; y = pos.y; }
    public void RemoveFromContainer() => container?.RemoveChild(this);
}

public class FContainer : FNode
{
    public readonly List<FNode> children = new();
    public void AddChild(FNode node)
    {
        node.RemoveFromContainer();
        children.Add(node);
        node.container = this;
    }
    public void RemoveChild(FNode node)
    {
        children.Remove(node);
        node.container = null;
    }
    public IEnumerable<FSprite> Sprites() => children.SelectMany(c => c is FContainer f ? f.Sprites() : c is FSprite s ? new[] { s } : Array.Empty<FSprite>());
}

public class FSprite : FNode
{
    public FAtlasElement element;
    public FShader shader = FShader.defaultShader;
    public Color color = Color.white;
    /// <summary>
    /// These are plain fields starting at 16. In Futile, setting width or height scales the sprite
    /// against its element's size, and a new sprite starts at that size.
    /// </summary>
    public float width = 16f, height = 16f;
    public FSprite(string elementName, bool quadType = true) => element = Futile.atlasManager.GetElementWithName(elementName);
}

public class TriangleMesh : FSprite
{
    public bool customColor;
    public Color[] verticeColors;
    public TriangleMesh(string elementName, int vertices, bool customColor) : base(elementName)
    {
        this.customColor = customColor;
        verticeColors = Enumerable.Repeat(Color.white, vertices).ToArray();
    }
}

public class CustomFSprite : FSprite
{
    public Color[] verticeColors = Enumerable.Repeat(Color.white, 4).ToArray();
    public CustomFSprite(string elementName) : base(elementName) { }
}

public class FFont { }

public class FLabel : FNode
{
    public string text;
    public float anchorX, anchorY;
    public Color color;
    public FLabel(FFont font, string text) => this.text = text;
}

public class FFacetType
{
    public static readonly FFacetType Quad = new();
}

public class FFacetRenderLayer
{
    public FFacetType facetType;
    public FAtlas atlas;
    public FShader _shader;
    public int facetCount;
}

/// <summary>Hands facets to the top layer while facet type, atlas and shader match; opens a new top layer otherwise.</summary>
public class FRenderer
{
    public readonly List<FFacetRenderLayer> layers = new();
    public FFacetRenderLayer _topLayer;

    public void GetFacetRenderLayer(out FFacetRenderLayer renderLayer, out int firstFacetIndex, FFacetType facetType, FAtlas atlas, FShader shader, int numberOfFacetsNeeded)
    {
        if (_topLayer == null || _topLayer.facetType != facetType || _topLayer.atlas != atlas || _topLayer._shader != shader)
        {
            _topLayer = new FFacetRenderLayer { facetType = facetType, atlas = atlas, _shader = shader };
            layers.Add(_topLayer);
        }
        renderLayer = _topLayer;
        firstFacetIndex = _topLayer.facetCount;
        _topLayer.facetCount += numberOfFacetsNeeded;
    }

    public void Clear()
    {
        layers.Clear();
        _topLayer = null;
    }

    public void ClearLayersThatUseAtlas(FAtlas atlas)
    {
        layers.RemoveAll(l => l.atlas == atlas);
        if (_topLayer?.atlas == atlas) _topLayer = null;
    }

    /// <summary>One frame: every visible sprite, in container order, takes its facets.</summary>
    public List<FFacetRenderLayer> Render(IEnumerable<FSprite> sprites)
    {
        Clear();
        foreach (var s in sprites.Where(s => s.isVisible))
        {
            GetFacetRenderLayer(out var layer, out _, FFacetType.Quad, s.element.atlas, s.shader, 1);
        }
        return layers;
    }
}
