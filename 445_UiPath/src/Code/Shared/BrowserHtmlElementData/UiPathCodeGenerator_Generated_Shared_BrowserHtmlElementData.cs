using UiPath.CodeGenerator;
using System.Text.Json.Serialization;
using UiPath.CodeGenerator.Annotations.Common;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;
using System.Collections.Generic;
using System;

namespace UiPath.Code.Shared.BrowserHtmlElementData
{
    internal class FileCodeGenSettings : FileCodeGenSettingsBase
    {
        public override CppSettings Cpp => new CppSettings(@"Common/include/Generated/BrowserHtmlElementData.h")
        {
            IncludeStatements = @"#include ""Generated/CommonDefines.h""
#include ""Generated/BrowserDefines.h""",
            CustomTypeMappings = new Dictionary<Type, string>
            {
                [typeof(System.String)] = "CComBSTR"
            }
        };
        public override TypeScriptSettings TypeScript => new TypeScriptSettings(@"UiPath/UiPathChrome/BrowserDriver/Source/Common/BrowserHtmlElementData.ts")
        {
            ImportStatements = @"import { CommonDefines } from ""./CommonDefines"";
import { BrowserDefines } from ""./BrowserDefines"";",
       };
    }

    [CppAddArchiveSerializer()]
    [CppAddJsonObjectSerializer()]
    internal class ElementDataJson
    {
        public ElementDataJson()
            : this(UiPath.Code.Shared.CommonDefines.ElementDataType.Win32, string.Empty)
        {
        }

        public ElementDataJson(UiPath.Code.Shared.CommonDefines.ElementDataType type, System.String data)
        {
            Type = type;
            Data = data;
        }

        [JsonPropertyName("Type")]
        public UiPath.Code.Shared.CommonDefines.ElementDataType Type { get; set; }

        [JsonPropertyName("Data")]
        [TypeMapping(GenLanguage.Cpp, "std::string")]
        public System.String Data { get; set; }
    }

    [CppAddArchiveSerializer()]
    [CppAddJsonObjectSerializer()]
    internal class NativeHostData
    {
        public NativeHostData()
            : this(UiPath.Code.Shared.BrowserDefines.BrowserType.Chrome, 0, 0, 0, string.Empty)
        {
        }

        public NativeHostData(UiPath.Code.Shared.BrowserDefines.BrowserType browserType, System.Int32 windowsNativeHostPid, System.Int32 portableNativeHostPid, System.Int32 browserWindow, System.String browserId)
        {
            BrowserType = browserType;
            WindowsNativeHostPid = windowsNativeHostPid;
            PortableNativeHostPid = portableNativeHostPid;
            BrowserWindow = browserWindow;
            BrowserId = browserId;
        }

        [JsonPropertyName("browserType")]
        public UiPath.Code.Shared.BrowserDefines.BrowserType BrowserType { get; set; }

        [JsonPropertyName("windowsNativeHostPid")]
        [TypeMapping(GenLanguage.Cpp, "DWORD")]
        public System.Int32 WindowsNativeHostPid { get; set; }

        [JsonPropertyName("portableNativeHostPid")]
        [TypeMapping(GenLanguage.Cpp, "DWORD")]
        public System.Int32 PortableNativeHostPid { get; set; }

        [JsonPropertyName("browserWindow")]
        [TypeMapping(GenLanguage.Cpp, "HWND")]
        public System.Int32 BrowserWindow { get; set; }

        [JsonPropertyName("browserId")]
        public System.String BrowserId { get; set; }
    }

    [CppAddArchiveSerializer()]
    [CppAddJsonObjectSerializer()]
    internal class HtmlElementDataJson
    {
        public HtmlElementDataJson()
            : this(UiPath.Code.Shared.BrowserDefines.BrowserType.Chrome, string.Empty, 0, 0, 0)
        {
        }

        public HtmlElementDataJson(UiPath.Code.Shared.BrowserDefines.BrowserType browserType, System.String elementId, System.Int32 windowsNativeHostPid, System.Int32 portableNativeHostPid, System.Int32 browserWindow)
        {
            BrowserType = browserType;
            ElementId = elementId;
            WindowsNativeHostPid = windowsNativeHostPid;
            PortableNativeHostPid = portableNativeHostPid;
            BrowserWindow = browserWindow;
        }

        [JsonPropertyName("BrowserType")]
        public UiPath.Code.Shared.BrowserDefines.BrowserType BrowserType { get; set; }

        [JsonPropertyName("ElementId")]
        public System.String ElementId { get; set; }

        [JsonPropertyName("WindowsNativeHostPid")]
        [TypeMapping(GenLanguage.Cpp, "DWORD")]
        public System.Int32 WindowsNativeHostPid { get; set; }

        [JsonPropertyName("PortableNativeHostPid")]
        [TypeMapping(GenLanguage.Cpp, "DWORD")]
        public System.Int32 PortableNativeHostPid { get; set; }

        [JsonPropertyName("BrowserWindow")]
        [TypeMapping(GenLanguage.Cpp, "HWND")]
        public System.Int32 BrowserWindow { get; set; }
    }

    [CppAddArchiveSerializer()]
    [CppAddJsonObjectSerializer()]
    internal class WebEmbeddedElementDataJson
    {
        [JsonPropertyName("BrowserType")]
        public UiPath.Code.Shared.BrowserDefines.BrowserType BrowserType { get; set; }

        [JsonPropertyName("BrowserWnd")]
        [TypeMapping(GenLanguage.Cpp, "HWND")]
        public System.Int32 BrowserWnd { get; set; }

        [JsonPropertyName("ElementId")]
        public System.String ElementId { get; set; } = string.Empty;

        [JsonPropertyName("BrowserId")]
        public System.String BrowserId { get; set; } = string.Empty;
    }
}
