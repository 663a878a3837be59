/*
 * Declares element requests for ActiveX type info and tree work: finding tree and node containers,
 * getting one node path or all paths, and expanding a path. Each extends BaseRemoteElementRequest
 * and gets its RequestId from CppConstructorValue.
 */
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RemoteRequests;

/// <summary>
/// This has no payload and, unlike its neighbors, no "Remote:" label.
/// </summary>
[CppConstructorValue("RequestId", RemoteDriverRequest.GetActiveXTypeInfo)]
internal class RemoteGetActiveXTypeInfoRequest
    : BaseRemoteElementRequest
{
}

// Remote: FindTreeContainer
[CppConstructorValue("RequestId", RemoteDriverRequest.FindTreeContainer)]
internal class RemoteFindTreeContainerRequest
    : BaseRemoteElementRequest
{
}

// Remote: FindTreeNodeContainer
[CppConstructorValue("RequestId", RemoteDriverRequest.FindTreeNodeContainer)]
internal class RemoteFindTreeNodeContainerRequest
    : BaseRemoteElementRequest
{
}

// Remote: Tree_GetNodePath
[CppConstructorValue("RequestId", RemoteDriverRequest.Tree_GetNodePath)]
internal class RemoteTree_GetNodePathRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// ChildNodeId names the node whose path is requested.
    /// </summary>
    public uint ChildNodeId { get; set; }
}

// Remote: Tree_GetAllPaths
[CppConstructorValue("RequestId", RemoteDriverRequest.Tree_GetAllPaths)]
internal class RemoteTree_GetAllPathsRequest
    : BaseRemoteElementRequest
{
}

// Remote: Tree_ExpandPath
[CppConstructorValue("RequestId", RemoteDriverRequest.Tree_ExpandPath)]
internal class RemoteTree_ExpandPathRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// NodePath is a CComBSTR created with new(), so it is never null.
    /// </summary>
    public CComBSTR NodePath { get; set; } = new();
}
