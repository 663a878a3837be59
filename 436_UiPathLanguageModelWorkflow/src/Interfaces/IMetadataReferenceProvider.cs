/*
 * Maps a loaded Assembly to a Roslyn MetadataReference.
 */
using Microsoft.CodeAnalysis;
using System.Reflection;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IMetadataReferenceProvider
{
    MetadataReference GetMetadataReference(Assembly assembly);
}
