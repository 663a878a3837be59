/*
 * Persists one window's settings as indented JSON in a named file under the roaming user's product
 * folder. The constructor writes defaults when the file is missing and otherwise deserializes it.
 * Any failure is traced, and Data falls back to defaults, so Data is never null after
 * construction. SaveSettings creates the folder when needed and overwrites the file, tracing and
 * swallowing errors.
 */
using System;
using System.Drawing;
using System.IO;
using Newtonsoft.Json;
using UiPath.Shared;
using UiPath.Shared.Configuration;

namespace UiPath.ChildSession.Client.UI
{
    public sealed class SessionSettings
    {
        private readonly string _filePath;
        public SessionSettingsData Data { get; private set; }

        /// <summary>
        /// alwaysOnTopDefaultValue is used only when the file does not exist; a file that fails to
        /// load or deserializes to null gets plain defaults, with AlwaysOnTop false.
        /// </summary>
        public SessionSettings(string fileName, bool alwaysOnTopDefaultValue)
        {
            try
            {
                _filePath = Path.Combine(UserConfiguration.ProductFolderForRoamingUser, fileName);

                if (!File.Exists(_filePath)) //load default settings if settings file not found
                {
                    Data = new SessionSettingsData { AlwaysOnTop = alwaysOnTopDefaultValue };
                    SaveSettings(); //write default settings to file
                    return;
                }
                var settingsText = File.ReadAllText(_filePath);
                Data = JsonConvert.DeserializeObject<SessionSettingsData>(settingsText);
            }
            catch (Exception e)
            {
                e.Trace();
            }
            finally
            {
                //load defaults
                if (Data == null)
                    Data = new SessionSettingsData();
            }
        }

        public void  SaveSettings()
        {
            try
            {
                var dirPath = Path.GetDirectoryName(_filePath);
                if (!Directory.Exists(dirPath))
                    Directory.CreateDirectory(dirPath);
                File.WriteAllText(_filePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }

        public class SessionSettingsData
        {
            /// <summary>
            /// Defaults to true, so a first session starts without taking control.
            /// </summary>
            public bool IsReadOnly { get; set; } = true;
            public Rectangle WindowNormalPosition { get; set; }
            public bool WindowMinimized { get; set; }
            public bool AlwaysOnTop { get; set; }
        }
    }
}
