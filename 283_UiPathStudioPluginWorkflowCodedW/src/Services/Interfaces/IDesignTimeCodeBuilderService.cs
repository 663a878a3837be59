/*
 * Tracks source files for a design-time build, set up with a project assembly and a C# language
 * version. Add, Remove and MarkDirty each report a boolean for a path. GetSyntaxTrees returns the
 * trees together with an optional integer.
 */
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using Microsoft.CodeAnalysis.CSharp;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces
{
    internal interface IDesignTimeCodeBuilderService
    {
        (IEnumerable<SourceSyntaxTree>, int?) GetSyntaxTrees();
        void Initialize(IProjectAssembly projectAssembly, LanguageVersion languageVersion);
        bool IsIncludedInCompilation(string sourcePath);
        bool IsSourceFile(string sourcePath);
        bool Remove(string sourcePath);
        bool Add(string sourcePath);
        bool MarkDirty(string sourcePath);
    }
}
