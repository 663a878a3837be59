using System;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;

namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    /// <summary>
    /// A domain of the directory: its name as the directory gives it and the short (NetBIOS) name
    /// that the resolver finds for it.
    /// </summary>
    public class DirectoryScope
    {
        public DirectoryScope()
        {
        }

        public DirectoryScope(string name) => Name = name;

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool IsDefault { get; set; }

        public static DirectoryScope Create(string name, IDomainResolver resolver) => Create(name, null, resolver);

        /// <summary>
        /// Null when the resolver can't resolve the name; the scope is the default one when its
        /// name is the default domain's (case-insensitive).
        /// </summary>
        public static DirectoryScope Create(string name, string defaultDomainName, IDomainResolver resolver)
        {
            var displayName = resolver.Resolve(name);
            if (string.IsNullOrEmpty(displayName))
            {
                return null;
            }

            return new DirectoryScope(name)
            {
                DisplayName = displayName,
                IsDefault = string.Equals(name, defaultDomainName, StringComparison.OrdinalIgnoreCase)
            };
        }
    }
}
