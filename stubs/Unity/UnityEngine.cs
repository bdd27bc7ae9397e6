// Stand-in for UnityEngine: the engine types the mod calls, plain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float f) => new(a.x * f, a.y * f);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;
        public static Color white => new(1f, 1f, 1f);
        public static Color black => new(0f, 0f, 0f);
        public static Color red => new(1f, 0f, 0f);
        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Clamp01(float t) => Math.Clamp(t, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 1, so every run gets the same sequence, unlike Unity, which seeds its
        /// generator differently at each start.
        /// </summary>
        private static readonly System.Random random = new(1);
        public static float value => (float)random.NextDouble();
    }

    public static class Time
    {
        /// <summary>
        /// Fixed here, while Unity's deltaTime changes from frame to frame.
        /// </summary>
        public static float deltaTime = 1f / 40f;
    }

    public enum KeyCode { None = 0, C = 99, K = 107, LeftControl = 306 }

    /// <summary>The host fills the held keys; a key is down on the first frame it is held.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> held = new();
        private static HashSet<KeyCode> lastFrame = new();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !lastFrame.Contains(key);
        public static void EndFrame() => lastFrame = new(held);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }

    public class Object
    {
        private static readonly List<Object> live = new();
        public string name;
        public Object() => live.Add(this);
        public static T[] FindObjectsOfType<T>() where T : Object => live.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        /// <summary>
        /// Returns every live object of type T, not just this component's children, and ignores the
        /// flag; objects never leave the live list.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>();
    }

    public class Transform : Component { }

    public class MonoBehaviour : Component { }

    public class Shader : Object { }

    public class Texture2D : Object
    {
        public readonly int width, height;
        private readonly Color[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        /// <summary>
        /// Does nothing here; Unity's Apply uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps) { }
    }

    /// <summary>The plain bundle format: one asset name a line.</summary>
    public class AssetBundle : Object
    {
        private string[] names;
        public static AssetBundle LoadFromFile(string path) => new() { names = File.ReadAllLines(path).Where(l => l.Trim() != "").ToArray() };
        public T[] LoadAllAssets<T>() where T : Object, new() => names.Select(n => new T { name = n.Trim() }).ToArray();
    }
}
