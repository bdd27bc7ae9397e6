// Stand-in for the game's Remix options: configurables, the option interface, its tabs and UI elements, values as strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Menu.Remix.MixedUI
{
    public abstract class ConfigurableBase
    {
        public string key;
        public abstract string BoxedString { get; set; }
    }

    public class Configurable<T> : ConfigurableBase
    {
        public T Value;
        public override string BoxedString
        {
            get => Value is Color c ? $"{c.r.ToString(CultureInfo.InvariantCulture)},{c.g.ToString(CultureInfo.InvariantCulture)},{c.b.ToString(CultureInfo.InvariantCulture)}" : Convert.ToString(Value, CultureInfo.InvariantCulture);
            set => Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class OptionInterface
    {
        public class ConfigHolder
        {
            public readonly Dictionary<string, ConfigurableBase> configurables = new();
            public Configurable<T> Bind<T>(string key, T defaultValue)
            {
                var c = new Configurable<T> { key = key, Value = defaultValue };
                configurables[key] = c;
                return c;
            }
        }

        public ConfigHolder config = new();
        public OpTab[] Tabs;
        public virtual void Initialize() { }
        public virtual void Update() { }
        /// <summary>
        /// Returns the text untranslated here; the game's option interface passes it through its
        /// in-game translator.
        /// </summary>
        public string Translate(string text) => text;
    }

    public class UIelement
    {
        public Vector2 pos, size;
        public UIelement(Vector2 pos, Vector2 size)
        {
            this.pos = pos;
            this.size = size;
        }
    }

    /// <summary>A UI element bound to a configurable: its value is the configurable's string.</summary>
    public class UIconfig : UIelement
    {
        public ConfigurableBase cfg;
        public string value;
        public bool greyedOut;

        public UIconfig(ConfigurableBase config, Vector2 pos, Vector2 size) : base(pos, size)
        {
            cfg = config;
            value = config.BoxedString;
        }
    }

    public class OpTab
    {
        public string name;
        public List<UIelement> items = new();
        public OpTab(OptionInterface owner, string name) => this.name = name;
        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }

    public class OpLabel : UIelement
    {
        public string text;
        public FLabelAlignment alignment;
        /// <summary>
        /// bigText is ignored in this stub, unlike the game, where it picks the larger font.
        /// </summary>
        public OpLabel(float posX, float posY, string text, bool bigText) : base(new Vector2(posX, posY), new Vector2(100f, 20f)) => this.text = text;
        public OpLabel(Vector2 pos, Vector2 size, string text, FLabelAlignment alignment, bool bigText = false) : base(pos, size)
        {
            this.text = text;
            this.alignment = alignment;
        }
    }

    public class OpRect : UIelement
    {
        /// <summary>
        /// alpha is ignored here, unlike the game's rectangle, which uses it for its fill.
        /// </summary>
        public OpRect(Vector2 pos, Vector2 size, float alpha) : base(pos, size) { }
    }

    public class OpCheckBox : UIconfig
    {
        public OpCheckBox(Configurable<bool> config, Vector2 pos) : base(config, pos, new Vector2(24f, 24f)) { }
    }

    public class OpFloatSlider : UIconfig
    {
        public float min, max;
        public OpFloatSlider(Configurable<float> config, Vector2 pos, int length) : base(config, pos, new Vector2(length, 30f)) { }
    }

    public class OpColorPicker : UIconfig
    {
        public OpColorPicker(Configurable<Color> config, Vector2 pos) : base(config, pos, new Vector2(150f, 150f)) { }
    }

    public class OpKeyBinder : UIconfig
    {
        public enum BindController { AnyController, Controller1, Controller2, Controller3, Controller4 }

        public BindController bindController;
        public OpKeyBinder(Configurable<string> config, Vector2 pos, Vector2 size, BindController controller) : base(config, pos, size) => bindController = controller;
    }
}
