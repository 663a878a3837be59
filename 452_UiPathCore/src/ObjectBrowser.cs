/*
 * Holds one shared map of named selectors, loaded from the first UiMap.xml found by walking up
 * from the current directory and saved back to that same file. The Instance getter creates the
 * object on first use. On later uses it reloads the map if the working directory differs from the
 * loaded file's folder or the file was written after it was read. Adding or updating a selector
 * writes the map to disk straight away.
 */
namespace UiPath.Core
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    public class ObjectBrowser
    {
        public const string UiMapFileName = "UiMap.xml";
        private UiMap _selectorsMap;
        private string _currentUiMapFilePath;
        private DateTime _currentAccessTime;
        private static ObjectBrowser s_instance;

        public static ObjectBrowser Instance {
            get {
                if (s_instance == null) {
                    s_instance = new ObjectBrowser ();
                } else if (s_instance.ShouldReload ()) {
                    s_instance.Load ();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Runs Flush and then Load, so a missing or unreadable file leaves an empty map with no
        /// file path.
        /// </summary>
        private ObjectBrowser ()
        {
            Flush ();
            Load ();
        }

        public void Flush()
        {
            _selectorsMap = new UiMap();
            _currentUiMapFilePath = null;
        }

        public void FromString(string objectAsString)
        {
            using (StringReader strReader = new StringReader(objectAsString))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(UiMap));
                _selectorsMap = deserializer.Deserialize(strReader) as UiMap;
            }
        }

        public string GetAsString()
        {
            return _selectorsMap.Serialize();
        }

        public void Load()
        {
            // Any failure, from the directory walk or from parsing, is swallowed. Because
            // Load(path) flushes first, a parse failure leaves an empty map and a null path rather
            // than the previous map.
            try {
                var baseDir = Directory.GetCurrentDirectory ();
                var uiPath = Path.Combine (baseDir, UiMapFileName);
                // Stops at the root, where the path equals its own root. For example, from
                // base\sub it checks base\sub\UiMap.xml, then base\UiMap.xml, and so on up to the
                // root.
                while (!File.Exists (uiPath) && Path.GetPathRoot (baseDir) != baseDir) {
                    baseDir = Directory.GetParent (baseDir).FullName;
                    uiPath = Path.Combine (baseDir, UiMapFileName);
                }

                if (File.Exists (uiPath)) {
                    Load (uiPath);
                }
            }
            catch {}
        }

        public void Load(string filePath)
        {
            Flush();
            using (StreamReader stream = new StreamReader(filePath))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(UiMap));
                _selectorsMap = deserializer.Deserialize(stream) as UiMap;
            }
            _currentUiMapFilePath = filePath;
            // ShouldReload compares against this write time to notice edits made to the file since
            // it was loaded.
            _currentAccessTime = File.GetLastWriteTime(_currentUiMapFilePath);
        }

        public void Save()
        {
            if (_currentUiMapFilePath == null)
            {
                Save(Path.Combine(Directory.GetCurrentDirectory(), UiMapFileName));
            }
            else
            {
                Save(_currentUiMapFilePath);
            }
        }

        public void Save(string filePath)
        {

            // An empty map writes nothing, so an existing file on disk is left as it was.
            if (_selectorsMap.IsEmpty())
            {
                return;
            }

            // Serializes into memory first. WriteXMLFile then parses that text again with
            // namespace handling turned off and writes it out indented.
            StringBuilder sb = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(sb);
            XmlSerializer serializer = new XmlSerializer(typeof(UiMap));
            serializer.Serialize(writer, _selectorsMap);
            writer.Close();

            WriteXMLFile(sb.ToString(), filePath);
        }

        public bool ShouldReload()
        {
            // With no file loaded, the stored path is null and GetDirectoryName returns null, so
            // the first comparison is true. As a result, Instance calls Load on every access until
            // a file is found.
            return (Directory.GetCurrentDirectory() != Path.GetDirectoryName(_currentUiMapFilePath)
                || File.GetLastWriteTime(_currentUiMapFilePath) > _currentAccessTime);
        }

        private static void WriteXMLFile(string xmlText, string filePath)
        {
            XmlDocument doc = new XmlDocument();
            using (StringReader sreader = new StringReader(xmlText))
            using (XmlTextReader reader = new XmlTextReader(sreader) { Namespaces = false })
            {
                doc.Load(reader);
            }

            // Save the document to a file.
            XmlTextWriter xmlWriter = new XmlTextWriter(filePath, null);
            xmlWriter.Formatting = Formatting.Indented;
            doc.Save(xmlWriter);
            xmlWriter.Close();
        }

        #region Selectors map stuff
            
        internal bool Contains(string key)
        {
            return _selectorsMap.ContainsKey(key);
        }

        internal Selector GetSelector(string key)
        {
            return _selectorsMap[key];
        }

        internal string AddSelector(Selector selector)
        {
            // Checked before adding, because afterwards the map would always contain the selector.
            // Only a selector that wasn't already present triggers a save.
            bool shouldSave = !_selectorsMap.ContainsValue(selector);
            string added = _selectorsMap.AddSelector(selector);
            if (shouldSave)
            {
                Save();
            }
            return added;
        }

        internal string AddOrUpdateSelector(string key, Selector selector)
        {
            string ret = key;
            if (Contains(key))
            {
                ret = _selectorsMap.UpdateSelector(key, selector);
            }
            else
            {
                ret = ObjectBrowser.Instance._selectorsMap.AddSelector(selector);
            }
            // Both branches save, whether the key was updated or a new entry was added.
            Save();
            return ret;
        }

        #endregion
    }
}
