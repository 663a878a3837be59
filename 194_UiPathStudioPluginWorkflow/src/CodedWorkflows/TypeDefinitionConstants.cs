/*
 * Lists the two qualified base-type names, Object and ValueType, that are dropped when a type's
 * base list is written as source.
 */
using System.Collections.Generic;
using ActiproSoftware.Text.Languages.DotNet.Ast;
using ActiproSoftware.Text.Languages.DotNet.Ast.Implementation;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows;

internal static class TypeDefinitionConstants
{
    public static readonly HashSet<string> TypeDefinitionExcludedBaseTypes = new()
    {
        "global::System.Object",
        "global::System.ValueType"
    };
}
