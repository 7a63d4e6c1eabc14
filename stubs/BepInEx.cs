// Small working replacement for the BepInEx mod loader: plugin attributes, the plugin's logger and its config file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Version is ignored here, while BepInEx keeps it as the plugin's Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) => (this.GUID, this.Name) = (GUID, Name);

        public string GUID { get; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        /// <summary>
        /// The GUID is dropped here, so nothing is checked; BepInEx loads a plugin after its
        /// dependencies, or skips it when a hard one is missing.
        /// </summary>
        public BepInDependency(string DependencyGUID) { }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data) => Console.WriteLine($"[{level}:{sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<(string, string), string> fileValues = new();
        private readonly List<(string Section, string Text)> bound = new();

        public ConfigFile(string configPath)
        {
            path = configPath;
            if (!File.Exists(path)) return;
            var section = "";
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Trim('[', ']');
                else if (!line.StartsWith("#") && line.IndexOf('=') is var eq and > 0)
                    fileValues[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            object value = fileValues.TryGetValue((section, key), out var text)
                ? Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
            // Binding the same section and key twice makes a second entry and writes a second line
            // here, while BepInEx returns the entry it already has.
            var entry = new ConfigEntry<T> { Value = (T)(configDescription.AcceptableValues?.Clamp(value) ?? value) };
            bound.Add((section, $"# {configDescription.Description}\n{key} = {entry.Value}\n"));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, bound.GroupBy(b => b.Section).Select(g => $"[{g.Key}]\n\n" + string.Concat(g.Select(b => b.Text + "\n"))));
            return entry;
        }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) =>
            (Description, AcceptableValues) = (description, acceptableValues);

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T minValue, maxValue;

        /// <summary>
        /// This stub does not check that min is below max, unlike BepInEx, which throws.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue) => (this.minValue, this.maxValue) = (minValue, maxValue);

        public override object Clamp(object value) =>
            minValue.CompareTo(value) > 0 ? minValue : maxValue.CompareTo(value) < 0 ? maxValue : value;
    }
}
