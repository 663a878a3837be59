/*
 * Reads assembly binding redirects from a .NET configuration file into entries holding name,
 * public key token, culture, and old and new version strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace UiPath.Studio.Tests.Common
{
    public static class ConfigurationBindingRedirectParsing
    {
        public static IEnumerable<ConfigurationBindingRedirectEntry> Parse(string configFilePath)
        {
            // This is an iterator, so the file is located and read only when enumeration starts,
            // and a missing file throws then. A path not found as given is retried relative to the
            // application base directory.
            if (!File.Exists(configFilePath))
            {
                configFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFilePath);
            }

            // DTDs are ignored and no resolver is used for external resources.
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            // Renaming xmlns= turns the default namespace declaration into an ordinary attribute,
            // so the unprefixed XPath below matches the elements.
            var document = new XPathDocument(XmlReader.Create(new StringReader(File.ReadAllText(configFilePath).Replace("xmlns=","ignorexmlns=")), readerSettings));
            var navigator = document.CreateNavigator();
            var entries = navigator.Select("/configuration/runtime/assemblyBinding/dependentAssembly");
            // Yields one entry per dependentAssembly. A missing attribute becomes an empty string
            // because string() of an empty node set is empty, and with several bindingRedirect
            // children the first one is read.
            foreach (XPathNavigator entry in entries)
            {
                yield return new ConfigurationBindingRedirectEntry
                {
                    Name = entry.Evaluate("string(assemblyIdentity/@name)").ToString(),
                    PublicKeyToken = entry.Evaluate("string(assemblyIdentity/@publicKeyToken)").ToString(),
                    Culture = entry.Evaluate("string(assemblyIdentity/@culture)").ToString(),
                    OldVersion = entry.Evaluate("string(bindingRedirect/@oldVersion)").ToString(),
                    NewVersion = entry.Evaluate("string(bindingRedirect/@newVersion)").ToString()
                };
            }
        }

   

        public class ConfigurationBindingRedirectEntry
        {
            public string Name { get; set; }
            public string PublicKeyToken { get; set; }
            public string Culture { get; set; }
            public string OldVersion { get; set; }
            public string NewVersion { get; set; }
        }
    }
}
