#nullable disable
using System.Xaml;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// On this runtime no collectible assembly handling is added.
    /// </summary>
    public static class CollectibleAssemblyLoadHandler
    {
        /// <summary>
        /// Returns the same context unchanged.
        /// </summary>
        public static XamlSchemaContext AddCollectibleAssemblySupport(XamlSchemaContext schemaContext)
        {
            return schemaContext;
        }
    }
}
