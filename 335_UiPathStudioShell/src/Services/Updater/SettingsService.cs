using System;
using System.IO.Abstractions;
using Newtonsoft.Json.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;

namespace UiPath.Studio.Shell.Services
{
    /// <summary>
    /// The studio's settings file: one JSON object with an entry per setting object, under the
    /// key given or else the object's type name. An object not in the file is a new, empty one.
    /// </summary>
    public sealed class SettingsService : ISettingsService
    {
        private readonly IFileSystem _fileSystem;
        private readonly string _filePath;
        private readonly object _sync = new object();

        public SettingsService(IFileSystem fileSystem, IPathConstants pathConstants)
        {
            _fileSystem = fileSystem;
            _filePath = pathConstants.SettingsFilePath;
        }

        public event EventHandler SettingsChanged;

        /// <summary>Nothing here puts the file back to its defaults, so it is never raised.</summary>
        public event EventHandler SettingsFileReset { add { } remove { } }

        public T GetSettingObject<T>() where T : class => GetSettingObject<T>(typeof(T).Name);

        public void SetSettingObject<T>(T value) where T : class => SetSettingObject(value, typeof(T).Name);

        public T GetSettingObject<T>(string key) where T : class
        {
            lock (_sync)
            {
                var entry = Read()[key];
                if (entry != null && entry.Type != JTokenType.Null)
                {
                    return entry.ToObject<T>();
                }

                return typeof(T).GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance<T>() : null;
            }
        }

        public void SetSettingObject<T>(T value, string key) where T : class
        {
            lock (_sync)
            {
                var settings = Read();
                settings[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                _fileSystem.Directory.CreateDirectory(_fileSystem.Path.GetDirectoryName(_filePath));
                _fileSystem.File.WriteAllText(_filePath, settings.ToString());
            }

            SettingsChanged?.Invoke(this, EventArgs.Empty);
        }

        private JObject Read()
            => _fileSystem.File.Exists(_filePath) ? JObject.Parse(_fileSystem.File.ReadAllText(_filePath)) : new JObject();
    }
}
