// Stand-in for BepInEx: the plug-in attribute, base class, logger and a loader that starts plug-ins.
using System;
using System.Linq;
using System.Reflection;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID, Name, Version;
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata;
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public PluginInfo Info;
        public Logging.ManualLogSource Logger;

        /// <summary>The loader: makes each [BepInPlugin] class of the assembly and calls its OnEnable.</summary>
        public static void LoadPlugins(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => t.GetCustomAttribute<BepInPlugin>() != null))
            {
                var plugin = (BaseUnityPlugin)Activator.CreateInstance(type);
                plugin.Info = new PluginInfo { Metadata = type.GetCustomAttribute<BepInPlugin>() };
                plugin.Logger = new Logging.ManualLogSource(plugin.Info.Metadata.Name);
                // This stub calls only OnEnable. BepInEx adds the plug-in as a Unity component, so
                // Unity also calls Awake first and Start later.
                type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(plugin, null);
            }
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string source;
        public ManualLogSource(string source) => this.source = source;
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{source}] {data}");
    }
}
