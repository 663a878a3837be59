/*
 * Returns an assembly reference's simple name, using its stored assembly name first and the loaded
 * assembly second; null when neither is set.
 */
using System.Activities.Expressions;
using System.Reflection.Metadata.Ecma335;

using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Utils
{
    internal static class AssemblyReferenceExtension
    {
        public static string GetName(this AssemblyReference assemblyRef) => assemblyRef.AssemblyName?.Name ?? assemblyRef.Assembly?.GetName().Name;
    }
}
