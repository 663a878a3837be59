/*
 * The root of the YAML text model: the process name, packages, an optional trigger, the activity
 * list, variables, arguments and namespace imports.
 */
using System.Collections.Generic;
using YamlDotNet.Core;
using YamlDotNet.Serialization;

namespace UiPath.LanguageModel.Workflow.Models;

public class LMYamlModel
{
    /// <summary>
    /// The process name is always emitted in double quotes.
    /// </summary>
    [YamlMember(ScalarStyle = ScalarStyle.DoubleQuoted)]
    public string ProcessName { get; set; }

    public IEnumerable<string> Packages { get; set; } = new List<string>();

    public ActivityModel Trigger { get; set; }

    public IEnumerable<ActivityModel> Workflow { get; set; } = new List<ActivityModel>();

    public IList<VariableModel> Variables { get; set; } = new List<VariableModel>();

    public IEnumerable<ArgumentModel> Arguments { get; set; } = new List<ArgumentModel>();

    public IEnumerable<string> NamespaceImports { get; set; } = new List<string>();
}

/// <summary>
/// Carries only a package list, with the same key as Packages in the full model.
/// </summary>
public class LMYamlDependenciesModel
{
    public IEnumerable<string> Packages { get; set; } = new List<string>();
}
