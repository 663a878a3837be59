using System.Activities;
using System.Collections.Generic;
using System.Reflection;

namespace UiPath.LanguageModel.Workflow.Interfaces
{
    /// <summary>
    /// Defines the serializer interface for xaml to LM format.
    /// </summary>
    public interface IXamlDeserializer
    {
        /// <summary>
        /// Adds a reference to the underlying workflow and activity type resolver. If the project is self contained, regular <see cref="Assembly.Load(AssemblyName)"/> will/should not find the assemblies.
        /// This given assembly will be scanned for assembly activities and there types along with the default ones will be used to resolve the correct namespaces.
        /// </summary>
        /// <param name="assemblies">The assemblies to use.</param>
        /// <returns>The XamlDeserializer for chaining calls.</returns>
        IXamlDeserializer WithAssemblyList(IEnumerable<Assembly> assemblies);

        /// <summary>
        /// Load xaml content into an <see cref="ActivityBuilder"/>.
        /// </summary>
        /// <param name="filePath">The path to the xaml file.</param>
        /// <returns>The entire workflow under the form of an <see cref="ActivityBuilder"/>.</returns>
        ActivityBuilder LoadFromFile(string filePath);

        /// <summary>
        /// Load xaml content into an <see cref="ActivityBuilder"/>.
        /// </summary>
        /// <param name="content">The content of the xaml file.</param>
        /// <returns>The entire workflow under the form of an <see cref="ActivityBuilder"/>.</returns>
        ActivityBuilder LoadFromString(string content);
    }
}
