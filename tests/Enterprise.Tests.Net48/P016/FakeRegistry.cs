using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using UiPath.Integration.OfficeExtensions.OfficeRepair;
using UiPath.Integration.OfficeExtensions.Utils;

namespace Enterprise.Tests.P016
{
    /// <summary>An in-memory registry: keys by full name, case-insensitive, as the Windows one.</summary>
    internal sealed class FakeRegistry : IRegistry
    {
        private readonly FakeKey _root = new FakeKey("");

        public IRegistryKey ClassesRoot => Hive("HKEY_CLASSES_ROOT");
        public IRegistryKey CurrentUser => Hive("HKEY_CURRENT_USER");
        public IRegistryKey LocalMachine => Hive("HKEY_LOCAL_MACHINE");

        public FakeKey Hive(string name) => _root.Create(name);

        public object GetValue(string keyName, string valueName, object defaultValue)
        {
            var key = _root.Find(keyName);
            return key == null ? null : key.Values.TryGetValue(valueName, out var value) ? value : defaultValue;
        }
    }

    internal sealed class FakeKey : IRegistryKey
    {
        private readonly Dictionary<string, FakeKey> _subKeys = new Dictionary<string, FakeKey>(StringComparer.OrdinalIgnoreCase);

        public FakeKey(string name) => Name = name;

        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string Name { get; }
        public int SubKeyCount => _subKeys.Count;
        public int ValueCount => Values.Count;

        /// <summary>Opens or creates a path of keys below this one, e.g. @"TypeLib\{X}\1.9".</summary>
        public FakeKey Create(string path)
        {
            var key = this;
            foreach (var part in path.Split('\\'))
            {
                if (!key._subKeys.TryGetValue(part, out var child))
                    key._subKeys[part] = child = new FakeKey(key.Name == "" ? part : key.Name + "\\" + part);
                key = child;
            }
            return key;
        }

        public FakeKey Find(string path)
        {
            var key = this;
            foreach (var part in path.Split('\\'))
                if (key == null || !key._subKeys.TryGetValue(part, out key))
                    return null;
            return key;
        }

        public FakeKey With(string name, object value)
        {
            Values[name] = value;
            return this;
        }

        public IRegistryKey CreateSubKey(string subkey) => Create(subkey);
        public void DeleteSubKeyTree(string subkey) => DeleteSubKeyTree(subkey, true);

        public void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey)
        {
            var separator = subkey.LastIndexOf('\\');
            var parent = separator < 0 ? this : Find(subkey.Substring(0, separator));
            if ((parent == null || !parent._subKeys.Remove(subkey.Substring(separator + 1))) && throwOnMissingSubKey)
                throw new ArgumentException("missing key " + subkey);
        }

        public string[] GetSubKeyNames() => _subKeys.Keys.ToArray();
        public object GetValue(string name) => Values.TryGetValue(name, out var value) ? value : null;
        public string[] GetValueNames() => Values.Keys.ToArray();
        public IRegistryKey OpenSubKey(string name) => Find(name);
        public IRegistryKey OpenSubKey(string name, bool writable) => Find(name);
        public void SetValue(string name, object value) => Values[name] = value;
        public void SetValue(string name, object value, RegistryValueKind valueKind) => Values[name] = value;
        public void Dispose() { }
    }

    internal sealed class ListLogger : ILogWriter, IConsoleLogger
    {
        public List<string> Lines { get; } = new List<string>();
        public void Trace(string text) => Lines.Add(text);
    }
}
