using System;
using System.Xaml;

namespace UiPath.ActivityCompiler.Preprocessing
{
    /// <summary>
    /// Describes the actions taken in order to resolve an unknown XAML type.
    /// </summary>
    public interface IUnknownXamlTypeResolver
    {
        /// <summary>
        /// Resolves an unknown XAML type as indicated by the XAML serialization.
        /// </summary>
        /// <param name="xamlTypeDefinition">The XAML type definition (in type#namespace#assembly format).</param>
        /// <param name="xamlSchemaContext">The XAML schema context for the local type resolution.</param>
        /// <returns>The resolved <seealso cref="Type"/>.</returns>
        Type ResolveUnknownType(string xamlTypeDefinition, XamlSchemaContext xamlSchemaContext);
    }
}
