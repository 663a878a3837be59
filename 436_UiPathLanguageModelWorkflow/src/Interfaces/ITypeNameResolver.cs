/*
 * Resolves a type name string using namespace imports, optionally also given assembly names, in
 * Try form.
 */
namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface ITypeNameResolver
{
    bool TryFindType(string typeNameStr, IEnumerable<string> namespaceImports, out Type type);

    bool TryFindType(string typeNameStr, IEnumerable<string> namespaceImports, IEnumerable<string> assemblies, out Type type);
}
