// Stand-in for the parts of the BepInEx mod loader that Husbandry calls - not BepInEx itself: the plugin base
// class and its attributes, a config file of bound entries kept at BepInEx/config/<guid>.cfg under the working
// folder, a log source printing to the console, and a chainloader that loads a plugin and drives it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName) { this.ProcessName = ProcessName; }
        public string ProcessName { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config", info.GUID + ".cfg"));
        }

        protected ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Bootstrap
{
    /// <summary>Loads each [BepInPlugin] class of an assembly onto a GameObject and runs its Update, while enabled, and OnDestroy.</summary>
    public static class Chainloader
    {
        private static readonly List<BaseUnityPlugin> Plugins = new List<BaseUnityPlugin>();

        public static void Load(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(t => t.GetCustomAttribute<BepInPlugin>() != null))
                Plugins.Add((BaseUnityPlugin)new GameObject(type.Name).AddComponent(type));
        }

        public static void Update() => Plugins.ForEach(one => { if (one.enabled) Call(one, "Update"); });

        public static void Close()
        {
            Plugins.ForEach(one => Call(one, "OnDestroy"));
            Plugins.Clear();
        }

        private static void Call(BaseUnityPlugin plugin, string method) =>
            plugin.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(plugin, null);
    }
}

namespace BepInEx.Configuration
{
    /// <summary>A settings file: values found in it are read at Bind, and every bound entry is written back.</summary>
    public sealed class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _found = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2).Trim();
                else if (!line.StartsWith("#") && equals > 0)
                    _found[section + "." + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
        }

        /// <summary>
        /// Binding the same section and key twice adds a second entry here and writes the setting
        /// into the file twice, unlike BepInEx, which returns the entry already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            T value = defaultValue;
            if (_found.TryGetValue(section + "." + key, out string text))
            {
                // A value that does not read as the setting's type keeps the default.
                try { value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture); }
                catch (FormatException) { }
            }
            ConfigEntry<T> entry = new ConfigEntry<T>(section, key, description, defaultValue, value);
            _entries.Add(entry);
            Save();
            return entry;
        }

        private void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (string section in _entries.Select(e => e.Section).Distinct())
            {
                text.AppendLine("[" + section + "]").AppendLine();
                foreach (ConfigEntryBase entry in _entries.Where(e => e.Section == section))
                {
                    text.AppendLine("## " + entry.Description);
                    text.AppendLine("# Default value: " + Convert.ToString(entry.Default, CultureInfo.InvariantCulture));
                    text.AppendLine(entry.Key + " = " + Convert.ToString(entry.Boxed, CultureInfo.InvariantCulture)).AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, text.ToString());
        }
    }

    public abstract class ConfigEntryBase
    {
        internal string Section, Key, Description;
        internal object Default;
        internal abstract object Boxed { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        internal ConfigEntry(string section, string key, string description, T defaultValue, T value)
        {
            Section = section; Key = key; Description = description; Default = defaultValue; Value = value;
        }

        /// <summary>
        /// Value has no setter in this stub, so a setting cannot change while running; in BepInEx
        /// it can be set, which saves the file and raises SettingChanged.
        /// </summary>
        public T Value { get; }
        internal override object Boxed => Value;
    }
}

namespace BepInEx.Logging
{
    /// <summary>
    /// Only LogInfo and LogWarning exist here, while the BepInEx log source also has LogError,
    /// LogDebug and other levels.
    /// </summary>
    public sealed class ManualLogSource
    {
        private readonly string _name;

        public ManualLogSource(string name) { _name = name; }

        public void LogInfo(object data) => Console.WriteLine("[Info   :" + _name + "] " + data);
        public void LogWarning(object data) => Console.WriteLine("[Warning:" + _name + "] " + data);
    }
}
