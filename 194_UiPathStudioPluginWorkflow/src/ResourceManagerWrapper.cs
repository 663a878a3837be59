/*
 * Adapts a ResourceManager to IResourceManager so that a lookup never throws and falls back to the
 * requested key.
 */
using System.Text;
using System.Resources;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// Wraps the <see cref="ResourceManager"/> to expose the interface <see cref="IResourceManager"/>.
    /// </summary>
    public sealed class ResourceManagerWrapper : IResourceManager
    {
        private readonly ResourceManager _resourceManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceManagerWrapper"/> class.
        /// </summary>
        /// <param name="resourceManager">The <see cref="ResourceManager"/> instance used to resolve the resource keys.</param>
        public ResourceManagerWrapper(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        /// <inheritdoc/>
        public string GetString(string name)
        {
            // A null or whitespace-only key is returned unchanged, with no lookup.
            if (string.IsNullOrWhiteSpace(name))
                return name;
            try
            {
                // A null manager or a missing entry yields the key itself, so GetString("Save")
                // with no such resource returns "Save".
                return _resourceManager?.GetString(name) ?? name;
            }
            catch
            {
                // Any exception from the lookup also falls back to the key.
                return name;
            }
        }
    }
}
