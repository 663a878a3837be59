using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{
    /// <summary>
    /// Keeps the last expression-validation compilation (its references only) with the signature of
    /// the references it was made from, so that the next expression with the same references
    /// reuses it.
    /// </summary>
    public sealed class CSharpCompilationCache : ICSharpCompilationCache
    {
        public Compilation Instance { get; private set; }

        public string ReferencesSignature { get; private set; }

        public void Update(Compilation newCompilation, string signature)
        {
            Instance = newCompilation;
            ReferencesSignature = signature;
        }

        /// <summary>
        /// The referenced assembly names, without repeats and in order, as one string; the same
        /// references in another order give the same signature.
        /// </summary>
        public static string BuildSignature(IEnumerable<string> referencedAssemblies)
        {
            return string.Join(";", (referencedAssemblies ?? Enumerable.Empty<string>())
                .Where(name => !string.IsNullOrEmpty(name))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase));
        }
    }
}
