using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.Common;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;
using System.Collections.Generic;
using UiPath.Code.Shared.BrowserRequests;

namespace UiPath.Code.Shared.NativeHostRequests
{
    internal class FileCodeGenSettings : FileCodeGenSettingsBase
    {
        public override CppSettings Cpp => new CppSettings(@"Common/include/Generated/NativeHostRequests.h")
        {
            IncludeStatements = GetCppIncludes(),
            AddArchiveOperatorForAllTypes = true,
        };

        private static System.String GetCppIncludes() => @"#include ""Generated/BrowserRequests.h""
#include ""WebControls/Requests/GenericRequest.h""
#include ""WebControls/WebControlDefines.h""";
    }

    /// <summary>
    /// Dummy HWND type so that we generate WinSDK.h in the generated code, can be remove once we managed to solve the `HWND` type ambiguity on the native side
    /// </summary>
    [GeneratorIgnore()]
    [TypeMapping(GenLanguage.Cpp, "HWND")]
    internal class HWND
    {}

    internal class NativeHostRequestBase
    {
        private NativeHostRequestId m_RequestId;
        public NativeHostRequestId RequestId { get => m_RequestId; set => m_RequestId = value; }

        [SkipMemberConstructorInit()]
        public System.Boolean UseSapSdk { get; set; }
    }

    internal class NativeHostResponseBase
    {
    }

    [CppConstructorValue("RequestId", NativeHostRequestId.GetBrowserHwndForTabId)]
    internal class GetBrowserHwndForTabIdRequest : NativeHostRequestBase
    {
        public System.Double TabId { get; set; }
    }

    internal class GetBrowserHwndForTabIdResponse : NativeHostResponseBase
    {
        private HWND m_WindowHandle = new HWND();
        public HWND WindowHandle { get => m_WindowHandle; set => m_WindowHandle = value; }
    }

    [CppConstructorValue("RequestId", NativeHostRequestId.CanLoadDriverInBrowserExtension)]
    internal class CanLoadDriverInBrowserExtensionRequest : NativeHostRequestBase
    {
    }

    internal class CanLoadDriverInBrowserExtensionResponse : NativeHostResponseBase
    {
        public System.Boolean IsBrowserDriverLoadedInExtension { get; set; }
    }

    [CppConstructorValue("RequestId", NativeHostRequestId.GetDriverVersionsEmbeddedInExtension)]
    internal class GetDriverVersionsEmbeddedInExtensionRequest : NativeHostRequestBase
    {
    }

    internal class GetDriverVersionsEmbeddedInExtensionResponse : NativeHostResponseBase
    {
        private List<System.String> m_EmbeddedDriverVersions = new List<System.String>();
        public List<System.String> EmbeddedDriverVersions { get => m_EmbeddedDriverVersions; set => m_EmbeddedDriverVersions = value; }
    }

    [CppConstructorValue("RequestId", NativeHostRequestId.IsProfileWindow)]
    internal class IsProfileWindowRequest : NativeHostRequestBase
    {
        private HWND m_WindowHandle = new HWND();
        public HWND WindowHandle { get => m_WindowHandle; set => m_WindowHandle = value; }

    }

    internal class IsProfileWindowResponse : NativeHostResponseBase
    {
        public System.Boolean IsWindowFromCurrentProfile { get; set; }
    }

    [CppConstructorValue("RequestId", NativeHostRequestId.Handshake)]
    internal class HandshakeRequest : NativeHostRequestBase
    {
    }

    internal class HandshakeResponse : NativeHostResponseBase
    {
    }

    [CppConstructorValue("RequestId", NativeHostRequestId.BrowserDriverRequest)]
    internal class BrowserDriverRequest : NativeHostRequestBase
    {
        [TypeMapping(GenLanguage.Cpp, "std::string")]
        public System.String RequestJson { get; set; } = string.Empty;
    }

    internal class BrowserDriverResponse : NativeHostResponseBase
    {
        [TypeMapping(GenLanguage.Cpp, "BrowserRequests::RequestStatus")]
        public System.Int32 Status { get; set; }

        [TypeMapping(GenLanguage.Cpp, "std::string")]
        public System.String ResponseJson { get; set; } = string.Empty;
    }

    [CppConstructorValue("RequestId", NativeHostRequestId.GetActiveTabId)]
    internal class GetActiveTabIdRequest : NativeHostRequestBase
    {
        private HWND m_WindowHandle = new HWND();
        public HWND WindowHandle { get => m_WindowHandle; set => m_WindowHandle = value; }
    }

    internal class GetActiveTabIdResponse : NativeHostResponseBase
    {
        private GetActiveTabResponse m_Data = new GetActiveTabResponse();
        public GetActiveTabResponse Data { get => m_Data; set => m_Data = value; }
    }

    [CppConstructorValue("RequestId", NativeHostRequestId.GetBrowserData)]
    internal class GetBrowserDataRequest : NativeHostRequestBase
    {
    }

    internal class GetBrowserDataResponse : NativeHostResponseBase
    {
        [TypeMapping(GenLanguage.Cpp, "BrowserDataResult")]
        public System.Int32 ResultCode { get; set; }
        public System.String BrowserData { get; set; } = string.Empty;
    }

    [CppConstructorValue("RequestId", NativeHostRequestId.SetBrowserData)]
    internal class SetBrowserDataRequest : NativeHostRequestBase
    {
        public System.String BrowserData { get; set; } = string.Empty;
    }

    internal class SetBrowserDataResponse : NativeHostResponseBase
    {
        [TypeMapping(GenLanguage.Cpp, "BrowserDataResult")]
        public System.Int32 ResultCode { get; set; }
    }
}
