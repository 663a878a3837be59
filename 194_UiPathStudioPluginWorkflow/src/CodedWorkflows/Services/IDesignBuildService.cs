using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services;

/// <summary>
/// Builds the project at design time and exposes the last compilation results.
/// </summary>
internal interface IDesignBuildService
{
    IEnumerable<MetadataReference> GetAssemblyMetadataReferences();

    /// <summary>
    /// This is the cache that exposes the compilation results from the last build.
    /// </summary>
    DesignTimeAssemblyCompilationCache AssemblyCompilationCache { get; }

    bool IsInitialized { get; }

    /// <summary>
    /// Builds the design-time assembly now when the sources changed since the last build (waiting for
    /// the initialization first), so the cache holds the current assembly.
    /// </summary>
    Task LoadDesignTimeAssembly();

    /// <summary>
    /// The time between two consecutive compilations.
    /// </summary>
    double CompilationInterval { get; }

    LanguageVersion LanguageVersion { get; }

    /// <summary>
    /// The syntax language is passed lazily, so it is obtained only when first needed. Config may
    /// be null.
    /// </summary>
    void BeginInitialization(Lazy<Task<ISyntaxLanguage>> syntaxLanguageGetter, DesignBuildConfig config = null);
}
