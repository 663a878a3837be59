using System.IO.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Studio.Plugin.Workflow.Shared.Settings.Project
{
    /// <summary>
    /// The project's own design-time settings: one JSON object in a file of the project's local
    /// data folder, a value under each key. A value is read as the type asked for (the type's
    /// default when the key or the file is missing); each value set is written at once.
    /// </summary>
    public class ProjectSettings
    {
        private readonly IFileSystem _fileSystem;
        private readonly string _filePath;

        public ProjectSettings(IFileSystem fileSystem, string filePath)
        {
            _fileSystem = fileSystem;
            _filePath = filePath;
        }

        public T GetValue<T>(string key)
        {
            var token = Read()[key];
            return token == null || token.Type == JTokenType.Null ? default : token.ToObject<T>();
        }

        public void SetValue(string key, object value)
        {
            var settings = Read();
            settings[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            var directory = _fileSystem.Path.GetDirectoryName(_filePath);
            if (!string.IsNullOrEmpty(directory))
            {
                _fileSystem.Directory.CreateDirectory(directory);
            }

            _fileSystem.File.WriteAllText(_filePath, settings.ToString(Formatting.Indented));
        }

        private JObject Read()
            => _fileSystem.File.Exists(_filePath) ? JObject.Parse(_fileSystem.File.ReadAllText(_filePath)) : new JObject();
    }
}
