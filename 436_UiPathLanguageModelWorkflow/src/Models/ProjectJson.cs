/*
 * The shape of a project file: dependencies mapped to strings, the expression language and the
 * target framework.
 */
using System.Collections.Generic;
using UiPath.Shared;

namespace UiPath.LanguageModel.Workflow.Models;

internal class ProjectJson
{
    public IDictionary<string, string> Dependencies { get; set; }
    public string ExpressionLanguage { get; set; }
    public TargetFramework TargetFramework { get; set; }
}
