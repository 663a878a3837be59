/*
 * Creates a XamlSchemaContext, or takes a given one, and hands it to a
 * CollectibleAssemblyLoadHandler that replaces the context's own assembly-load hook.
 */
using System.Xaml;

namespace UiPath.Studio.Plugin.Workflow;

public class XamlSchemaContextWrapper
{
    private readonly CollectibleAssemblyLoadHandler _loadHandler;

    public XamlSchemaContextWrapper() : this(new XamlSchemaContext())
    {
    }

    public XamlSchemaContextWrapper(XamlSchemaContext schemaContext)
    {
        _loadHandler = new CollectibleAssemblyLoadHandler(schemaContext);
        SchemaContext = schemaContext;
    }

    /// <summary>
    /// Detaches the handler from AppDomain.AssemblyLoad once the wrapper is collected.
    /// </summary>
    ~XamlSchemaContextWrapper()
    {
        _loadHandler.Unhook();
    }

    public XamlSchemaContext SchemaContext { get; }
}
