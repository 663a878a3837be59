/*
 * Pairs a Roslyn metadata reference with the name of its assembly.
 */
using Microsoft.CodeAnalysis;

namespace UiPath.LanguageModel.Workflow.Models;

public record MetadataReferenceDetails(
    Microsoft.CodeAnalysis.MetadataReference MetadataReference,
    string AssemblyName
    );
