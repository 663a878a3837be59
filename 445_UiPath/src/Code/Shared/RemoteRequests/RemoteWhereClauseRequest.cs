/*
 * Declares element requests to get a where clause for a child element and to select a target
 * column filtered by condition columns and values.
 */
using System.Collections.Generic;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RemoteRequests;

// Remote: GetWhereClause
[CppConstructorValue("RequestId", RemoteDriverRequest.GetWhereClause)]
internal class RemoteGetWhereClauseRequest
    : BaseRemoteElementRequest
{
    public uint ChildElementId { get; set; }
}

// Remote: SelectFromWhereClause
[CppConstructorValue("RequestId", RemoteDriverRequest.SelectFromWhereClause)]
internal class RemoteSelectFromWhereClauseRequest
    : BaseRemoteElementRequest
{
    public CComBSTR TargetColumn { get; set; } = new();
    /// <summary>
    /// Both condition lists start empty, and both hold CComBSTR entries.
    /// </summary>
    public List<CComBSTR> ConditionColumns { get; set; } = new();
    public List<CComBSTR> ConditionValues { get; set; } = new();
}
