/*
 * Settings for the deserialization path, each with a default: most flags start enabled, and C# is
 * the default expression language.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.LanguageModel.Workflow.Models;

public class DeserializationOptions
{
    public bool GenerateWorkflow { get; set; } = true;
    public bool AbortOnParameterError { get; set; }
    public bool AbortOnTypeError { get; set; } = true;
    public bool UseFallbackActivity { get; set; } = true;
    public bool UseFallbackTrigger { get; set; } = true;
    public bool ConvertCSharpExpressions { get; set; } = true;
    public bool SupportInterpolatedExpression { get; set; } = true;
    public AutopilotExpressionLanguage ExpressionLanguage { get; set; } = AutopilotExpressionLanguage.CSharp;
    public bool CreateMissingOutputVariables { get; set; } = true;
    public bool ClearInvalidExpressions { get; set; } = true;
    public bool ReplaceInvalidSequences { get; set; }
    public bool IncludeActivityIds { get; set; }

    /// <summary>
    /// An asynchronous callback from a string to a map of names to types. It is null unless
    /// assigned.
    /// </summary>
    public Func<string, ValueTask<IDictionary<string, Type>>> TryCreateProposedOutVars { get; set; }
}
