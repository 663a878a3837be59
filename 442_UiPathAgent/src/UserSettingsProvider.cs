/*
 * A .NET SettingsProvider that stores user settings in an XML file named UiAgent.settings in the
 * roaming product folder. The layout is a settings root holding a userSettings node, which holds
 * one setting element per property, with the name attribute and the serialized value as text. The
 * document is loaded lazily once per instance. On the first load, a file named "UiAgent.settings"
 * in the non-roaming product folder is moved to the roaming location. Read and write failures are
 * traced, not thrown, so the app keeps running with defaults or unsaved changes.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Xml;
using UiPath.Shared.Configuration;

namespace UiPath.Agent
{
    public sealed class UserSettingsProvider : SettingsProvider, IApplicationSettingsProvider
    {
        private const string _rootNodeName = "settings";
        private const string _localSettingsNodeName = "userSettings";
        private const string _className = "UserSettingsProvider";

        private readonly string _filePath = Path.Combine(UserConfiguration.ProductFolderForRoamingUser, "UiAgent.settings");
        private XmlDocument _settingsFile;

        private XmlDocument RootDocument
        {
            get
            {
                // Built only on first access and cached for the life of the provider.
                if (_settingsFile == null)
                {
                    try
                    {
                        _settingsFile = new XmlDocument { XmlResolver = null };
                        // Creates the roaming folder so the later Save calls have a directory to
                        // write into.
                        Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                        if (File.Exists(_filePath))
                        {
                            _settingsFile.Load(_filePath);
                        }
                        else
                        {
                            // When no roaming file exists, a file from the non-roaming product
                            // folder is loaded, saved to the roaming path and then deleted.
                            var path = Path.Combine(UserConfiguration.ProductFolder, _applicationName + ".settings");
                            if (File.Exists(path))
                            {
                                _settingsFile.Load(path);
                                _settingsFile.Save(_filePath);
                                File.Delete(path);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(ex.ToString());
                    }

                    // Covers a missing file, a failed load or a document without a settings root.
                    // In each case an empty document with just the root is used.
                    if (_settingsFile?.SelectSingleNode(_rootNodeName) == null)
                        _settingsFile = GetBlankXmlDocument();
                }

                return _settingsFile;
            }
        }

        public override string ApplicationName
        {
            get => _applicationName;
            // Assignments are ignored, so the name stays "UiAgent".
            set
            {
            }
        }

        private const string _applicationName = "UiAgent";

        public override string Name => _className;

        public override void Initialize(string name, NameValueCollection config)
        {
            // The provider's own Name is passed to the base class in place of the name supplied.
            base.Initialize(Name, config);
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            // All values are written into memory first and then saved once. If the save fails, the
            // new values stay in memory and only a trace is written.
            foreach (SettingsPropertyValue propertyValue in collection)
            {
                SetValue(propertyValue);
            }
            try
            {
                RootDocument.Save(_filePath);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            var propertyValueCollection = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                try
                {
                    // The value is handed over as a serialized string for the settings system to
                    // convert. If a property throws, it is traced and left out of the returned
                    // collection.
                    propertyValueCollection.Add(new SettingsPropertyValue(property)
                    {
                        SerializedValue = GetValue(property)
                    });
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning(ex.ToString());
                }
            }
            return propertyValueCollection;
        }
        private void SetValue(SettingsPropertyValue propertyValue)
        {
            XmlNode existingSettingNode = GetSettingsNode(_localSettingsNodeName);
            // Finds the setting element by its name attribute.
            XmlNode settingNode =
               existingSettingNode.SelectSingleNode(string.Format("setting[@name='{0}']", propertyValue.Name));

            if (settingNode != null)
            {
                // A null serialized value is stored as empty text.
                settingNode.InnerText = propertyValue.SerializedValue?.ToString() ?? string.Empty;
            }
            else
            {
                settingNode = RootDocument.CreateElement("setting");
                XmlAttribute nameAttribute = RootDocument.CreateAttribute("name");
                nameAttribute.Value = propertyValue.Name;
                settingNode.Attributes.Append(nameAttribute);
                settingNode.InnerText = propertyValue.SerializedValue?.ToString() ?? string.Empty;
                existingSettingNode.AppendChild(settingNode);
            }
        }
        private string GetValue(SettingsProperty property)
        {
            XmlNode settingsNode = GetSettingsNode(_localSettingsNodeName);
            // Reads the setting element by name from the userSettings node, which GetSettingsNode
            // creates if needed.
            XmlNode settingNode = settingsNode.SelectSingleNode(string.Format("setting[@name='{0}']", property.Name));

            // With no stored element, the property's default value is used as a string, or empty
            // text when there is no default.
            return settingNode != null ? settingNode.InnerText : property.DefaultValue?.ToString() ?? string.Empty;
        }

        private XmlNode GetSettingsNode(string name)
        {
            // Creates the child node in memory when it is missing; it reaches the file only on the
            // next save.
            XmlNode settingsNode = RootDocument.SelectSingleNode(_rootNodeName).SelectSingleNode(name);
            if (settingsNode == null)
            {
                settingsNode = RootDocument.CreateElement(name);
                RootDocument.SelectSingleNode(_rootNodeName).AppendChild(settingsNode);
            }
            return settingsNode;
        }

        private static XmlDocument GetBlankXmlDocument()
        {
            // Holds only an XML declaration and an empty settings root. GetSettingsNode adds
            // userSettings to it on demand.
            var blank = new XmlDocument();
            blank.AppendChild(blank.CreateXmlDeclaration("1.0", "utf-8", string.Empty));
            blank.AppendChild(blank.CreateElement(_rootNodeName));

            return blank;
        }

        public void Reset(SettingsContext context)
        {
            // GetSettingsNode goes through RootDocument first, so _settingsFile is loaded before
            // it is saved below. RemoveAll clears every stored setting.
            GetSettingsNode(_localSettingsNodeName).RemoveAll();
            try
            {
                _settingsFile.Save(_filePath);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ex.ToString());
            }
        }

        public SettingsPropertyValue GetPreviousVersion(SettingsContext context, SettingsProperty property)
        {
            // Returns a value with nothing set, since there is no previous version to report.
            return new SettingsPropertyValue(property);
        }

        public void Upgrade(SettingsContext context, SettingsPropertyCollection properties)
        {
        }
    }
}
