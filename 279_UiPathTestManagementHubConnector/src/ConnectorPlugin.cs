/*
 * Abstract plugin that describes a connector: its name, description, type and image, plus the
 * default capabilities and default configuration form fields that a new connection starts from.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract
{
    public abstract class ConnectorPlugin : IPlugin
    {
        public abstract string Name { get; }
        public abstract string Description { get; }

        public abstract ConnectorType ConnectorType { get; }

        public abstract string Image { get; }

        /// <summary>
        /// Falls back to Name unless a connector overrides it.
        /// </summary>
        public virtual string DisplayName => Name;

        public abstract Capabilities GetDefaultCapabilities();

        public abstract IEnumerable<FormFieldDto> GetDefaultConfiguration();
    }
}
