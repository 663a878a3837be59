#nullable disable
using System.Xaml;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// On this runtime no collectible assembly handling is added.
    /// </summary>
    public class CollectibleAssemblyLoadHandler
    {
        /// <summary>
        /// Hooks nothing: the schema context needs no unhooking here (see <see cref="Unhook"/>).
        /// </summary>
        public CollectibleAssemblyLoadHandler(XamlSchemaContext schemaContext)
        {
        }

        public void Unhook()
        {
        }

        /// <summary>
        /// Returns the same context unchanged.
        /// </summary>
        public static XamlSchemaContext AddCollectibleAssemblySupport(XamlSchemaContext schemaContext)
        {
            return schemaContext;
        }
    }
}
