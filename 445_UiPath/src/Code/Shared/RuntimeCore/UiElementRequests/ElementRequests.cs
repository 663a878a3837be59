using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RuntimeCore.UiElementRequests
{
    /// <summary>
    /// The element requests that the remote requests carry; their fields are defined on the
    /// native side.
    /// </summary>
    [CppAddArchiveSerializer]
    internal class ElementSendKeysRequest
    {
    }

    [CppAddArchiveSerializer]
    internal class ElementWriteTextRequest
    {
    }

    [CppAddArchiveSerializer]
    internal class ClickWin32MsgRequest
    {
    }

    [CppAddArchiveSerializer]
    internal class ClickElementRequest
    {
    }
}
