using System;
using System.Configuration;

namespace UiPath.Orchestrator.Security.IdentityProvider.Model
{
    /// <summary>
    /// The config file's section of client applications that may ask for tokens.
    /// </summary>
    public class ClientApplications : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(ClientApplicationSettings))]
        public ClientApplicationSettingsCollection Instances => (ClientApplicationSettingsCollection)base[""];
    }

    public class ClientApplicationSettingsCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() => new ClientApplicationSettings();

        protected override object GetElementKey(ConfigurationElement element) => ((ClientApplicationSettings)element).ClientId;
    }

    /// <summary>
    /// A client application: its id, display name and the lifetime of its tokens.
    /// </summary>
    public class ClientApplicationSettings : ConfigurationElement
    {
        [ConfigurationProperty("clientId", IsRequired = true, IsKey = true)]
        public Guid ClientId
        {
            get => (Guid)this["clientId"];
            set => this["clientId"] = value;
        }

        [ConfigurationProperty("displayName")]
        public string DisplayName
        {
            get => (string)this["displayName"];
            set => this["displayName"] = value;
        }

        [ConfigurationProperty("jwtExpirationInSeconds", DefaultValue = 3600)]
        public int JwtExpirationInSeconds
        {
            get => (int)this["jwtExpirationInSeconds"];
            set => this["jwtExpirationInSeconds"] = value;
        }
    }
}
