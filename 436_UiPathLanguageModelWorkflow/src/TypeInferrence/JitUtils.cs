/*
 * Holds helpers for compiled jobs; the shown member is JobTypes, a value record that pairs a
 * compiled job's input type with its output type.
 */
using System.Collections.Concurrent;
using System.Runtime.Loader;
using System.Xaml;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.LanguageModel.Workflow.TypeInferrence;

internal static class JitUtils
{
    /// <summary>
    /// Represents a compiled job
    /// </summary>
    /// <param name="InputType"></param>
    /// <param name="OutputType"></param>
    internal record struct JobTypes(System.Type InputType, System.Type OutputType);
}
