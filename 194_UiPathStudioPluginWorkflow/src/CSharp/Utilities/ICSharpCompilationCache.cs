/*
 * Holds one Roslyn Compilation and its references signature string, which Update replaces
 * together.
 */
using Microsoft.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{
    public interface ICSharpCompilationCache
    {
        Compilation Instance { get; }

        string ReferencesSignature { get; }

        void Update(Compilation newCompilation, string signature);
    }
}
