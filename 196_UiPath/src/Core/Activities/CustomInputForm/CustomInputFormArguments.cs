/*
 * Carries the form's settings (HTML page path, window size, start hidden) as a data contract that
 * round-trips through JSON. One process can build it and pass ToJson's text as a command-line
 * argument; the form process reads it back through Current, which parses the text after the entry
 * assembly's file name on its own command line only once, on first access.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Reflection;
using System.Text;

namespace UiPath.Core.Activities.CustomInputForm {

    [DataContract]
    public class CustomInputFormArguments {
        /// <summary>
        /// Parsing runs on the first read of Current, so a bad or missing argument throws from that
        /// read, not when the process starts.
        /// </summary>
        private static readonly Lazy<CustomInputFormArguments> _lazyInstance = new Lazy<CustomInputFormArguments>(() => {
            return GetArguments();
        });

        public CustomInputFormArguments(string htmlPath, bool startHidden = false) {
            HtmlPath = htmlPath;
            StartHidden = startHidden;
        }

        public static CustomInputFormArguments Current {
            get {
                return _lazyInstance.Value;
            }
        }

        [DataMember]
        public string HtmlPath { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public bool StartHidden { get; set; }

        public string ToJson(Encoding encoding = null) {
            encoding = encoding ?? Encoding.UTF8;
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(CustomInputFormArguments));
            using(MemoryStream stream = new MemoryStream()) {
                serializer.WriteObject(stream, this);
                // The default UTF-8 matches the bytes the JSON serializer writes; another encoding
                // changes how those bytes are read back.
                return encoding.GetString(stream.ToArray());
            }
        }

        public static CustomInputFormArguments FromJson(string jsonString, Encoding encoding = null) {
            // Whitespace-only input is also reported as ArgumentNullException, not only null.
            if(string.IsNullOrWhiteSpace(jsonString)) {
                throw new ArgumentNullException(nameof(jsonString));
            }
            encoding = encoding ?? Encoding.UTF8;
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(CustomInputFormArguments));
            using(MemoryStream stream = new MemoryStream(encoding.GetBytes(jsonString))) {
                return (CustomInputFormArguments)deserializer.ReadObject(stream);
            }
        }

        private static CustomInputFormArguments GetArguments() {
            string commandLine = Environment.CommandLine;
            string entryAssemblyName = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            // For a command line "C:\f\Form.exe" {...}, the index lands just past Form.exe, and
            // the +1 skips the closing quote or space; Trim then drops the remaining whitespace.
            int argStartIndex = commandLine.LastIndexOf(entryAssemblyName) + entryAssemblyName.Length + 1;
            return CustomInputFormArguments.FromJson(commandLine.Remove(0, argStartIndex).Trim());
        }
    }
}
