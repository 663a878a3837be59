/*
 * Declares element-level requests for ancestry data, selector attributes, view and disabled state,
 * and debugger mouse-wheel input. The single ancestry request measures ancestry relative to
 * RelativeAncestorId. The bulk request holds a list of RemoteAncestryData entries, and each entry
 * also names its own TargetElementId. Every request here extends BaseRemoteElementRequest and is
 * bound to its RemoteDriverRequest id through CppConstructorValue.
 */
using System.Collections.Generic;
using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;
using UiPath.Code.Shared.InteropDefines;

namespace UiPath.Code.Shared.RemoteRequests;

// Remote: GetAncestryInfo
[CppConstructorValue("RequestId", RemoteDriverRequest.GetAncestryInfo)]
internal class RemoteGetAncestryInfoRequest
    : BaseRemoteElementRequest
{
    public uint RelativeAncestorId { get; set; }

    /// <summary>
    /// The options travel as raw bytes that become an ArchiveBuffer in C++, and nothing in this
    /// code reads or checks their contents.
    /// </summary>
    [TypeMapping(GenLanguage.Cpp, "ArchiveBuffer")]
    public List<byte> AncestryInfoOptions { get; set; } = new();
}

/// <summary>
/// This entry has no RequestId attribute and is never sent alone. It only appears inside the bulk
/// request's list.
/// </summary>
internal class RemoteAncestryData
{
    public uint TargetElementId { get; set; }
    public uint RelativeAncestorId { get; set; }

    [TypeMapping(GenLanguage.Cpp, "ArchiveBuffer")]
    public List<byte> AncestryInfoOptions { get; set; } = new();
}

[CppConstructorValue("RequestId", RemoteDriverRequest.GetBulkAncestryInfo)]
internal class RemoteGetBulkAncestryInfoRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// The list starts empty, so a bulk request that nobody fills in still has a valid, empty
    /// collection.
    /// </summary>
    public List<RemoteAncestryData> RemoteAncestryRequests { get; set; } = new();
}

// Remote: GetSelectorAttributeNames
[CppConstructorValue("RequestId", RemoteDriverRequest.GetSelectorAttributeNames)]
internal class RemoteGetSelectorAttributeNamesRequest
    : BaseRemoteElementRequest
{
}

// Remote: GetSelectorAttributeValues
[CppConstructorValue("RequestId", RemoteDriverRequest.GetSelectorAttributeValues)]
internal class RemoteGetSelectorAttributeValuesRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// AttributeNames starts empty, not null.
    /// </summary>
    public List<string> AttributeNames { get; set; } = new();
}

// Remote: ShouldBringIntoView
[CppConstructorValue("RequestId", RemoteDriverRequest.ShouldBringIntoView)]
internal class RemoteShouldBringIntoViewRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// Dx and Dy are 64-bit offsets, and the mouse-wheel request below uses the same pair.
    /// </summary>
    public long Dx { get; set; }
    public long Dy { get; set; }
}

// Remote: CanAccessElementProcess
[CppConstructorValue("RequestId", RemoteDriverRequest.CanAccessElementProcess)]
internal class RemoteCanAccessElementProcessRequest
    : BaseRemoteElementRequest
{
}

// Remote: HasDisabledState
[CppConstructorValue("RequestId", RemoteDriverRequest.HasDisabledState)]
internal class RemoteHasDisabledStateRequest
    : BaseRemoteElementRequest
{
    public DisabledStateFlags DisabledStateFlags { get; set; }
}

// Remote: SupportsDebugger
[CppConstructorValue("RequestId", RemoteDriverRequest.SupportsDebugger)]
internal class RemoteSupportsDebuggerRequest
    : BaseRemoteElementRequest
{
}

// Remote: MouseWheelDebugger
[CppConstructorValue("RequestId", RemoteDriverRequest.MouseWheelDebugger)]
internal class RemoteMouseWheelDebuggerRequest
    : BaseRemoteElementRequest
{
    public long Dx { get; set; }
    public long Dy { get; set; }

    /// <summary>
    /// Direction and Distance come alongside the Dx/Dy pair and together describe the wheel
    /// movement.
    /// </summary>
    public Direction Direction { get; set; }
    public long Distance { get; set; }
}
