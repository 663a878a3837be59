/*
 * Data holder for a type name, a constructor name, and ordered string argument pairs.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

public sealed class TokenizableTypeInfo
{
    public string TypeName { get; set; }
    public string ConstructorName { get; set; }

    public IReadOnlyList<KeyValuePair<string, string>> ConstructorArgumentsMap { get; set; }
}
