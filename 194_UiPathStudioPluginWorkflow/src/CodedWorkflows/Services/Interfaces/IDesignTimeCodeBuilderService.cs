using System.Collections.Generic;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces
{
    /// <summary>
    /// Keeps the syntax trees of the project's code files for the design-time build: the files
    /// included in the compilation, and which of them changed since they were parsed.
    /// </summary>
    internal interface IDesignTimeCodeBuilderService
    {
        List<SourceSyntaxTree> GetSyntaxTrees();

        void Initialize(IProjectAssembly projectAssembly, LanguageVersion languageVersion);

        /// <summary>A source file need not be included in the compilation; the two checks are separate.</summary>
        bool IsIncludedInCompilation(string sourcePath);

        bool IsSourceFile(string sourcePath);

        bool Remove(string sourcePath);

        bool Add(string sourcePath);

        bool MarkDirty(string sourcePath);
    }
}
