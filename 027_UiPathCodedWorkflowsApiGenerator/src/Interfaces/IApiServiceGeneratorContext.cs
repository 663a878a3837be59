/*
 * Shared generation state: the loaded assemblies, package and assembly names, registered methods,
 * and collected using directives and assembly references. It also maps each registered type to its
 * C# syntax.
 */
using System.Activities.Expressions;
using System.Reflection;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis;

namespace UiPath.CodedWorkflowsApiGenerator.Interfaces
{
    public interface IApiServiceGeneratorContext
    {
        Assembly[] LoadedAssemblies { get; }
        Dictionary<string, UsingDirectiveSyntax> Usings { get; }
        Dictionary<string, AssemblyReference> AssemblyReferences { get; }
        string PackageName { get; }
        string AssemblyName { get; }
        void RegisterMethod(MethodMetadata methodMetadata);
        List<MethodMetadata> GetMethodsMetadata();
        /// <summary>
        /// Records the type's namespace as a using and, unless skipped, its assembly as a
        /// reference.
        /// </summary>
        void AddReference(Type type, bool skipAssemblyReference = false);
        bool TryGetTypeSyntax(Type type, out string typeSyntax);
        string GetTypeSyntaxName(Type type);
    }
}
