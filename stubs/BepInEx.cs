// Stand-in for BepInEx: the plugin attributes, BaseUnityPlugin and its config file.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) => this.GUID = GUID;

        public string GUID { get; }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags)
        {
        }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected Configuration.ConfigFile Config { get; }

        protected BaseUnityPlugin() => Config = new Configuration.ConfigFile(Path.Combine("BepInEx", "config", GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    public class ConfigFile
    {
        private readonly string path;

        public ConfigFile(string path) => this.path = path;

        /// <summary>
        /// Reads the file afresh on each call and never creates or writes it, unlike BepInEx, which
        /// saves each bound entry with its default and description; a missing file or key here
        /// gives the default.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            string current = null;
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                var pair = line.Split('=');
                if (line.Trim().StartsWith("["))
                {
                    current = line.Trim().Trim('[', ']');
                }
                else if (current == section && pair.Length == 2 && pair[0].Trim() == key)
                {
                    entry.Value = (T)Convert.ChangeType(pair[1].Trim(), typeof(T));
                }
            }
            return entry;
        }
    }
}
