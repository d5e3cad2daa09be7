// Stand-in for BepInEx 5, the loader that hosts the plug-in: the plug-in attribute, the base
// class that hands a plug-in its logger and config file, and both of those. Not BepInEx: a plain
// replacement so the plug-in loads here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        protected ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    // Lines go to the console and to BepInEx/LogOutput.log, which each start of the host begins anew.
    public class ManualLogSource
    {
        private const string LogFile = "BepInEx/LogOutput.log";
        private static bool _started;

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void LogInfo(object data) => Log("Info   ", data);

        public void LogWarning(object data) => Log("Warning", data);

        private void Log(string level, object data)
        {
            string line = $"[{level}:{SourceName}] {data}";
            Console.WriteLine(line);
            if (!_started)
            {
                Directory.CreateDirectory("BepInEx");
                File.WriteAllText(LogFile, "");
            }
            _started = true;
            File.AppendAllText(LogFile, line + Environment.NewLine);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    // Settings read from `key = value` lines under `[section]`; each Bind writes the file back
    // with every setting bound so far, so a user finds them there to edit.
    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _fromFile = new Dictionary<string, string>();
        private readonly List<string[]> _bound = new List<string[]>();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path))
                return;
            string section = "";
            foreach (var raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    int split = line.IndexOf('=');
                    _fromFile[section + "." + line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            string text = Write(defaultValue);
            if (_fromFile.TryGetValue(section + "." + key, out var saved))
            {
                try
                {
                    entry.Value = (T)Convert.ChangeType(saved, typeof(T), CultureInfo.InvariantCulture);
                    text = saved;
                }
                catch (FormatException)
                {
                    // As BepInEx does, a value that doesn't read falls back to the default.
                }
            }
            _bound.Add(new[] { section, key, description, text, Write(defaultValue) });
            Save();
            return entry;
        }

        private static string Write(object value) =>
            value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);

        private void Save()
        {
            var lines = new List<string>();
            string section = null;
            foreach (var setting in _bound)
            {
                if (setting[0] != section)
                    lines.Add($"[{setting[0]}]");
                section = setting[0];
                lines.Add("");
                foreach (var part in setting[2].Split('\n'))
                    lines.Add("# " + part);
                lines.Add("# Default value: " + setting[4]);
                lines.Add(setting[1] + " = " + setting[3]);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllLines(_path, lines);
        }
    }
}
