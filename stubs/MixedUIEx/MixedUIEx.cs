// Stand-in for MixedUIEx: its key binder, and GetKey on a key binder's value.
using System;
using Menu.Remix.MixedUI;
using UnityEngine;

namespace MixedUIEx
{
    public class OpKeyBinderEx : OpKeyBinder
    {
        public OpKeyBinderEx(Configurable<string> config, Vector2 pos, Vector2 size, BindController controller) : base(config, pos, size, controller) { }
    }
}

// Extension methods reach PlayerModule only from a top-level static class that its namespaces enclose.
public static class OpKeyBinderExExtension
{
    /// <summary>True while the key that the value names is held; None is never held.</summary>
    public static bool GetKey(this string keyName) => Enum.TryParse(keyName, out KeyCode key) && key != KeyCode.None && Input.GetKey(key);
}
