using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Extensions.Configuration;

namespace UiPath.Orchestrator.Configuration
{
    public static class ConfigurationBuilderExtensions
    {
        private static readonly string[] Sections = { "appSettings", "connectionStrings", "secureAppSettings" };

        /// <summary>
        /// Adds the appSettings, connectionStrings and secureAppSettings sections of an app/web
        /// config file (by default the domain's config file), then for each section the current
        /// flavor's values from the flavors JSON file and from environment variables, which win in
        /// that order.
        /// </summary>
        public static IConfigurationBuilder AddConfigurations(this IConfigurationBuilder builder, string configFile = null)
        {
            configFile = configFile ?? AppDomain.CurrentDomain.GetData("APP_CONFIG_FILE") as string;
            return builder.AddAppConfigSections(configFile).AddFlavorConfiguration();
        }

        /// <summary>
        /// Adds the sections of the given app/web config file; a blank or missing file adds nothing.
        /// </summary>
        public static IConfigurationBuilder AddAppConfigSections(this IConfigurationBuilder builder, string configFile)
        {
            if (!string.IsNullOrWhiteSpace(configFile) && File.Exists(configFile))
                builder.AddInMemoryCollection(ReadConfigSections(XmlUtility.SafeLoadXmlFile(configFile)));

            return builder;
        }

        /// <summary>
        /// Adds, for each section, the current flavor's values from the flavors JSON file and from
        /// environment variables.
        /// </summary>
        public static IConfigurationBuilder AddFlavorConfiguration(this IConfigurationBuilder builder)
        {
            var flavor = FlavorDiscoverer.GetFlavor();
            foreach (var section in Sections)
            {
                builder.Add(new FlavorJsonConfigurationSource { SectionName = section, Flavor = flavor });
                builder.Add(new FlavorEnvVarConfigurationSource { SectionName = section, Flavor = flavor });
            }

            return builder;
        }

        /// <summary>
        /// Reads the "add" entries of each section: key/value pairs, and name/connectionString
        /// pairs for connection strings.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> ReadConfigSections(XmlDocument document)
        {
            foreach (var section in Sections)
            {
                var entries = document.SelectNodes($"/configuration/{section}/add");
                if (entries == null)
                    continue;

                foreach (XmlElement entry in entries)
                {
                    var key = entry.HasAttribute("key") ? entry.GetAttribute("key") : entry.GetAttribute("name");
                    var value = entry.HasAttribute("value") ? entry.GetAttribute("value") : entry.GetAttribute("connectionString");
                    yield return new KeyValuePair<string, string>(section + ConfigurationPath.KeyDelimiter + key, value);
                }
            }
        }
    }
}
