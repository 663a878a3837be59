/*
 * Declares the SendSapVKey element request, which carries an int VKey. Because the class has no
 * access modifier, it is internal by default.
 */
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RemoteRequests
{
    [CppConstructorValue("RequestId", RemoteDriverRequest.SendSapVKey)]
    class RemoteSendSapVKeyRequest
        : BaseRemoteElementRequest
    {
        public int VKey { get; set; }
    }
}
