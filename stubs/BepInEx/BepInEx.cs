// Stand-in for BepInEx (the plug-in loader): the plug-in base class, its metadata attributes, and the configuration
// file BepInEx/config/<GUID>.cfg under the working directory ([Section] / Key = Value lines, read then written back).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BepInEx.Configuration;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = new Version(Version);
        }

        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        /// <summary>
        /// BepInEx's own BepInDependency keeps the dependency GUID and also takes dependency flags;
        /// this stub ignores the GUID, so the loader can read no plug-in order from it.
        /// </summary>
        public BepInDependency(string DependencyGUID) { }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        private ConfigFile m_config;

        public ConfigFile Config => m_config ??= new ConfigFile(Path.Combine("BepInEx", "config", ((BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin))).GUID + ".cfg"));
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), string> m_values = new Dictionary<(string, string), string>();
        private readonly List<ConfigEntryBase> m_entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            if (File.Exists(ConfigFilePath))
            {
                string section = "";
                foreach (string rawLine in File.ReadAllLines(ConfigFilePath))
                {
                    string line = rawLine.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2).Trim();
                    }
                    else if (!line.StartsWith("#") && line.Contains("="))
                    {
                        int split = line.IndexOf('=');
                        m_values[(section, line.Substring(0, split).Trim())] = line.Substring(split + 1).Trim();
                    }
                }
            }
        }

        public string ConfigFilePath { get; }

        // The value written in the file if there is one, else the default; the file is then written with every setting.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T>(this, section, key, defaultValue, description);
            if (m_values.TryGetValue((section, key), out string text))
            {
                try
                {
                    entry.SetSilently((T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text));
                }
                catch (Exception)
                {
                    entry.SetSilently(defaultValue);
                }
            }
            // Binding a section and key a second time adds a new entry here, so the file can list
            // the key more than once with separate values. BepInEx instead returns the entry
            // already bound for that key.
            m_entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            foreach (ConfigEntryBase entry in m_entries)
            {
                m_values[(entry.Section, entry.Key)] = entry.ValueText;
            }
            List<string> lines = new List<string>();
            foreach (IGrouping<string, KeyValuePair<(string, string), string>> section in m_values.GroupBy(pair => pair.Key.Item1))
            {
                lines.Add("[" + section.Key + "]");
                lines.Add("");
                foreach (KeyValuePair<(string, string), string> pair in section)
                {
                    ConfigEntryBase entry = m_entries.FirstOrDefault(e => e.Section == pair.Key.Item1 && e.Key == pair.Key.Item2);
                    if (entry != null)
                    {
                        lines.Add("## " + entry.Description);
                        lines.Add("# Setting type: " + entry.SettingType.Name);
                        lines.Add("# Default value: " + entry.DefaultValueText);
                    }
                    lines.Add(pair.Key.Item2 + " = " + pair.Value);
                    lines.Add("");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllLines(ConfigFilePath, lines);
        }
    }

    public abstract class ConfigEntryBase
    {
        internal string Section;
        internal string Key;
        internal string Description;
        internal abstract Type SettingType { get; }
        internal abstract string ValueText { get; }
        internal abstract string DefaultValueText { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private readonly ConfigFile m_file;
        private readonly T m_default;
        private T m_value;

        internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, string description)
        {
            m_file = file;
            Section = section;
            Key = key;
            Description = description;
            m_default = defaultValue;
            m_value = defaultValue;
        }

        public T Value
        {
            get => m_value;
            // BepInEx does nothing when the new value equals the current one, and otherwise raises
            // SettingChanged before saving. This stub has no SettingChanged event and writes the
            // whole file on every assignment, even an unchanged one.
            set
            {
                m_value = value;
                m_file.Save();
            }
        }

        internal void SetSilently(T value) => m_value = value;
        internal override Type SettingType => typeof(T);
        internal override string ValueText => TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(m_value);
        internal override string DefaultValueText => TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(m_default);
    }
}
