/*
 * A variable's name and type name; ArgumentModel adds a direction.
 */
using System;
using System.Activities;
using YamlDotNet.Serialization;

namespace UiPath.LanguageModel.Workflow.Models;

public class VariableModel
{
    public string Name { get; set; } = "Empty";
    public string Type { get; set; }

    /// <summary>
    /// ClrType is never written to YAML; only the Type string is.
    /// </summary>
    [YamlIgnore]
    public Type ClrType { get; set; }
}

public class ArgumentModel : VariableModel
{
    public ArgumentDirection Direction { get; set; }
}
