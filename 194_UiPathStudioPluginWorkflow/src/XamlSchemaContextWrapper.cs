using System.Xaml;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// Helper class that ensures that the XamlSchemaContext have the OnAssemblyLoad event unhooked on finalization
    /// </summary>
    internal class XamlSchemaContextWrapper
    {
        /// <summary>
        /// Kept for the wrapper's lifetime so the finalizer can unhook the schema context from
        /// assembly load events.
        /// </summary>
        private readonly CollectibleAssemblyLoadHandler _loadHandler;

        public XamlSchemaContextWrapper() : this(new XamlSchemaContext())
        {
        }

        public XamlSchemaContextWrapper(XamlSchemaContext schemaContext)
        {
            _loadHandler = new CollectibleAssemblyLoadHandler(schemaContext);
            SchemaContext = schemaContext;
        }

        public XamlSchemaContext SchemaContext { get; }

        /// <summary>
        /// Without this unhook, the load handler keeps the schema context subscribed after the
        /// wrapper is gone.
        /// </summary>
        ~XamlSchemaContextWrapper()
        {
            _loadHandler.Unhook();
        }
    }
}
