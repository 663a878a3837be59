using System.Collections.Generic;

namespace UiPath.Code.Shared.DriverComTypes
{
    /// <summary>
    /// Test type used by unit test
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "F7C00978-7475-4F69-809E-C99150969C35", CoClassGuid = "F2FDA022-ECD7-4CFA-B7D4-5749BF975639")]
    internal class TestComClass
    {
        /// <summary>
        /// Every field starts at a non-null value, arrays as shared empty instances, so a freshly
        /// built object can be read or serialized without null checks on any member.
        /// </summary>
        private int m_intValue = 0;
        private float m_floatValue = 0.0f;
        private double m_doubleValue = 0.0;
        private bool m_boolValue = false;
        private string m_stringValue = string.Empty;
        /// <summary>
        /// No initializer, so this starts at the enum's zero value, whatever member that names.
        /// </summary>
        private UiPath.Code.Shared.InteropDefines.AncestryInfoFlags m_ancestryFlags;
        /// <summary>
        /// Array.Empty returns one cached instance per element type, so an unset array is never
        /// null and costs no allocation.
        /// </summary>
        private int[] m_intValues = System.Array.Empty<int>();
        private float[] m_floatValues = System.Array.Empty<float>();
        private double[] m_doubleValues = System.Array.Empty<double>();
        private bool[] m_boolValues = System.Array.Empty<bool>();
        private string[] m_stringValues = System.Array.Empty<string>();
        /// <summary>
        /// A List rather than an array, so this member exercises the generator's handling of a
        /// growable collection alongside the fixed arrays.
        /// </summary>
        private List<UiPath.Code.Shared.InteropDefines.AncestryInfoFlags> m_ancestryFlagsList = new();
        /// <summary>
        /// Nested type members are constructed eagerly; a caller that assigns null here replaces
        /// that guarantee, since the setter does not check.
        /// </summary>
        private UiNodeType m_targetNode = new();
        private UiNodeType[] m_ancestorNodes = System.Array.Empty<UiNodeType>();
        private MyEnum m_myEnum;
        private TestNestedComClass m_element = new();
        private TestNestedComClass[] m_elements = System.Array.Empty<TestNestedComClass>();
        /// <summary>
        /// Scalar properties cover each primitive the generator maps; they sit before the array
        /// members to test both kinds in one class.
        /// </summary>
        public int IntValue { get => m_intValue; set => m_intValue = value; }

        public float FloatValue { get => m_floatValue; set => m_floatValue = value; }

        public double DoubleValue { get => m_doubleValue; set => m_doubleValue = value; }

        public bool BoolValue { get => m_boolValue; set => m_boolValue = value; }

        public UiPath.Code.Shared.InteropDefines.AncestryInfoFlags AncestryFlags { get => m_ancestryFlags; set => m_ancestryFlags = value; }

        public MyEnum MyEnum { get => m_myEnum; set => m_myEnum = value; }

        /// <summary>
        /// int[]
        /// </summary>
        public int[] IntValues { get => m_intValues; set => m_intValues = value; }

        /// <summary>
        /// float[]
        /// </summary>
        public float[] FloatValues { get => m_floatValues; set => m_floatValues = value; }

        /// <summary>
        /// double[]
        /// </summary>
        public double[] DoubleValues { get => m_doubleValues; set => m_doubleValues = value; }

        /// <summary>
        /// bool[]
        /// </summary>
        public bool[] BoolValues { get => m_boolValues; set => m_boolValues = value; }

        /// <summary>
        /// UiPathNativeClient::NativeClientString
        /// </summary>
        public string StringValue { get => m_stringValue; set => m_stringValue = value; }

        /// <summary>
        /// UiPathNativeClient::NativeClientString[]
        /// </summary>
        public string[] StringValues { get => m_stringValues; set => m_stringValues = value; }

        /// <summary>
        /// The setter stores the given list reference as is, so the caller and this object then
        /// share the same list.
        /// </summary>
        public List<UiPath.Code.Shared.InteropDefines.AncestryInfoFlags> AncestryFlagsList { get => m_ancestryFlagsList; set => m_ancestryFlagsList = value; }

        /// <summary>
        /// A single node and an array of nodes side by side test the generator on one nested value
        /// and a sequence of it.
        /// </summary>
        public UiNodeType TargetNode { get => m_targetNode; set => m_targetNode = value; }

        public UiNodeType[] AncestorNodes { get => m_ancestorNodes; set => m_ancestorNodes = value; }

        /// <summary>
        /// Element and Elements reuse the nested test type to check that a generated class can hold
        /// another generated class, singly and in an array.
        /// </summary>
        public TestNestedComClass Element { get => m_element; set => m_element = value; }

        public TestNestedComClass[] Elements { get => m_elements; set => m_elements = value; }


    }


    /// <summary>
    /// Event for chromium browsers (except electron)
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "43D06260-08E5-4922-B16E-9D95DF6514C3", CoClassGuid = "97BE2FD6-B25B-4A06-83D2-66F0BFC87F37")]
    internal class MouseDownEvent
    {
        /// <summary>
        /// X and Y start at zero, so an event built without coordinates reports the top-left point
        /// of the page or element.
        /// </summary>
        private int m_X = 0;
        private int m_Y = 0;
        /// <summary>
        /// Left uninitialized, so the button is the MouseButton enum's zero value until set.
        /// </summary>
        private UiPath.Code.Shared.InteropDefines.MouseButton m_MouseButton;
        /// <summary>
        /// The generator is told not to initialize this member in the emitted constructor, so the
        /// C# default of false is the only initial value shown here.
        /// </summary>
        private bool m_ShouldBlockEvent = false;

        /// <summary>
        /// Relative X coordinate within the current page/element where the mouse was pressed down
        /// </summary>
        public int X { get => m_X; set => m_X = value; }

        /// <summary>
        /// Relative Y coordinate within the current page/element where the mouse was pressed down
        /// </summary>
        public int Y { get => m_Y; set => m_Y = value; }

        /// <summary>
        /// Which mouse button was pressed down
        /// </summary>
        public UiPath.Code.Shared.InteropDefines.MouseButton MouseButton { get => m_MouseButton; set => m_MouseButton = value; }

        /// <summary> 
        /// Should this event bubble up to the parent frame
        /// </summary>
        [UiPath.CodeGenerator.Annotations.GeneratorSettings.SkipMemberConstructorInit()]
        public bool ShouldBlockEvent { get => m_ShouldBlockEvent; set => m_ShouldBlockEvent = value; }


    }


    /// <summary>
    /// Event for chromium browsers (except electron)
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "D19EF05F-4F02-4389-8FD1-B325F9607BDF", CoClassGuid = "8BDAF76B-96BF-4451-8D55-714834627001")]
    internal class MouseUpEvent
    {
        /// <summary>
        /// Same layout as MouseDownEvent, so code handling both can read X, Y and MouseButton the
        /// same way.
        /// </summary>
        private int m_X = 0;
        private int m_Y = 0;
        private UiPath.Code.Shared.InteropDefines.MouseButton m_MouseButton;
        private bool m_ShouldBlockEvent = false;

        /// <summary>
        /// Relative X coordinate within the current page/element where the mouse was released
        /// </summary>
        public int X { get => m_X; set => m_X = value; }

        /// <summary>
        /// Relative Y coordinate within the current page/element where the mouse was released
        /// </summary>
        public int Y { get => m_Y; set => m_Y = value; }

        /// <summary>
        /// Which mouse button was released
        /// </summary>
        public UiPath.Code.Shared.InteropDefines.MouseButton MouseButton { get => m_MouseButton; set => m_MouseButton = value; }

        /// <summary>
        /// Should this event bubble up to the parent frame
        /// </summary>
        [UiPath.CodeGenerator.Annotations.GeneratorSettings.SkipMemberConstructorInit()]
        public bool ShouldBlockEvent { get => m_ShouldBlockEvent; set => m_ShouldBlockEvent = value; }


    }


    /// <summary>
    /// Event for chromium browsers (except electron)
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "328D0097-8E63-4B06-A5A0-15E845E3E04E", CoClassGuid = "D8D89813-6828-4F3A-8A1B-BBA86A0BF0C0")]
    internal class MouseMoveEvent
    {
        /// <summary>
        /// A move event has no single button; mouseButtons is a plain int, so several pressed
        /// buttons can be held as one combined value, zero meaning none.
        /// </summary>
        private int m_X = 0;
        private int m_Y = 0;
        private System.Int32 m_mouseButtons = 0;

        /// <summary>
        /// Relative X coordinate within the current page/element where the mouse was moved
        /// </summary>
        public int X { get => m_X; set => m_X = value; }

        /// <summary>
        /// Relative Y coordinate within the current page/element where the mouse was moved
        /// </summary>
        public int Y { get => m_Y; set => m_Y = value; }

        /// <summary>
        /// The lowercase name differs from the other members' casing; it stays as is because
        /// generated code in other languages uses the same name.
        /// </summary>
        public int mouseButtons { get => m_mouseButtons; set => m_mouseButtons = value; }


    }


    /// <summary>
    /// Event for chromium browsers (except electron)
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "4F16A5E9-A699-4910-BB91-AF24E6C63E66", CoClassGuid = "77535828-1427-4CA7-85FA-6C8D9C97A3EF")]
    internal class KeyDownEvent
    {
        /// <summary>
        /// Zero is the default key code until the sender sets one.
        /// </summary>
        private int m_Key = 0;
        /// <summary>
        /// Modifier starts at the KeyModifier enum's zero value.
        /// </summary>
        private UiPath.Code.Shared.InteropDefines.KeyModifier m_Modifier;

        /// <summary>
        /// Virtual key code of the pressed key
        /// </summary>
        public int Key { get => m_Key; set => m_Key = value; }

        public UiPath.Code.Shared.InteropDefines.KeyModifier Modifier { get => m_Modifier; set => m_Modifier = value; }


    }


    /// <summary>
    /// Event for chromium browsers (except electron)
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "17D0CEE4-76A9-4996-82FA-DCE607AA2F80", CoClassGuid = "3C1662BF-8C14-4260-A908-C8CF6B5524CD")]
    internal class KeyUpEvent
    {
        private int m_Key = 0;
        private UiPath.Code.Shared.InteropDefines.KeyModifier m_Modifier;

        /// <summary>
        /// Virtual key code of the released key
        /// </summary>
        public int Key { get => m_Key; set => m_Key = value; }

        public UiPath.Code.Shared.InteropDefines.KeyModifier Modifier { get => m_Modifier; set => m_Modifier = value; }


    }


    /// <summary>
    /// Event for chromium browsers (except electron)
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "D9C9D9A6-8FC9-43DE-BC0D-F6250D24F2CB", CoClassGuid = "358DBA22-A5D1-4C7B-82B3-B287A8249A13")]
    internal class MouseWheelVerticalEvent
    {
        /// <summary>
        /// Vertical and horizontal wheel events share one layout so one handler can serve both,
        /// with Delta's sign read as described below.
        /// </summary>
        private int m_X = 0;
        private int m_Y = 0;
        /// <summary>
        /// Delta's sign gives direction: a scroll of -120 is forward and 120 is backwards; zero
        /// means no movement.
        /// </summary>
        private int m_Delta = 0;
        private UiPath.Code.Shared.InteropDefines.KeyModifier m_Modifier;
        private System.Int32 m_mouseButtons = 0;

        /// <summary>
        /// Relative X coordinate within the current page/element where the mouse was scrolled
        /// </summary>
        public int X { get => m_X; set => m_X = value; }

        /// <summary>
        /// Relative Y coordinate within the current page/element where the mouse was scrolled
        /// </summary>
        public int Y { get => m_Y; set => m_Y = value; }

        /// <summary>
        /// By how much was the vertical wheel scrolled, negative value means scroll forward (with finger towards mouse), positive means backwards
        /// </summary>
        public int Delta { get => m_Delta; set => m_Delta = value; }

        public UiPath.Code.Shared.InteropDefines.KeyModifier Modifier { get => m_Modifier; set => m_Modifier = value; }

        public int mouseButtons { get => m_mouseButtons; set => m_mouseButtons = value; }


    }


    /// <summary>
    /// Event for chromium browsers (except electron)
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "A729F4A2-77E4-45CF-B34B-ECCC1CE616B1", CoClassGuid = "6980E345-ED47-46F9-B23F-AEA1F738294A")]
    internal class MouseWheelHorizontalEvent
    {
        /// <summary>
        /// Same fields as MouseWheelVerticalEvent; only the axis that Delta applies to differs.
        /// </summary>
        private int m_X = 0;
        private int m_Y = 0;
        private int m_Delta = 0;
        private UiPath.Code.Shared.InteropDefines.KeyModifier m_Modifier;
        private System.Int32 m_mouseButtons = 0;

        /// <summary>
        /// Relative X coordinate within the current page/element where the mouse was scrolled
        /// </summary>
        public int X { get => m_X; set => m_X = value; }

        /// <summary>
        /// Relative Y coordinate within the current page/element where the mouse was scrolled
        /// </summary>
        public int Y { get => m_Y; set => m_Y = value; }

        /// <summary>
        /// By how much was the horizonal wheel scrolled, negative value means scroll forward (with finger towards mouse), positive means backwards
        /// </summary>
        public int Delta { get => m_Delta; set => m_Delta = value; }

        public UiPath.Code.Shared.InteropDefines.KeyModifier Modifier { get => m_Modifier; set => m_Modifier = value; }

        public int mouseButtons { get => m_mouseButtons; set => m_mouseButtons = value; }


    }


    /// <summary>
    /// Event for chromium browsers (except electron)
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "045768A6-C826-458F-9A10-80EBF30626FA", CoClassGuid = "A2BF7AEE-54F9-4B98-B221-BE74ED58CC02")]
    internal class PreMouseWheelEvent
    {
        /// <summary>
        /// Carries only the position, with no Delta, buttons or modifiers.
        /// </summary>
        private int m_X = 0;
        private int m_Y = 0;

        /// <summary>
        /// Relative X coordinate within the current page/element where the mouse was scrolled
        /// </summary>
        public int X { get => m_X; set => m_X = value; }

        /// <summary>
        /// Relative Y coordinate within the current page/element where the mouse was scrolled
        /// </summary>
        public int Y { get => m_Y; set => m_Y = value; }


    }


    /// <summary>
    /// Representes the request
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "DC6B9B4A-B616-4229-B442-AE5A3B29E769", CoClassGuid = "40461007-C2AA-4395-AF74-B9A098BF05B4")]
    internal class ComputeSelectorIndexRequest
    {
        /// <summary>
        /// The ancestor node is built eagerly so a request without one still serializes a node
        /// instead of null.
        /// </summary>
        private UiNodeType m_AncestorNode = new();
        private string m_Selector = string.Empty;
        /// <summary>
        /// Defaults to 30000 ms, thirty seconds, if the sender does not set a timeout.
        /// </summary>
        private int m_TimeoutMs = 30000;
        public UiNodeType AncestorNode { get => m_AncestorNode; set => m_AncestorNode = value; }

        public string Selector { get => m_Selector; set => m_Selector = value; }

        public int TimeoutMs { get => m_TimeoutMs; set => m_TimeoutMs = value; }


    }



    // AUTOGENERATED BROWSER DIALOG SCOPE INTERFACES

    /// <summary>
    /// Type of dialog to be handled by a given dialog scope.
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "D0AA73CA-0569-4138-993C-C08B5FD1E0DD", CoClassGuid = "8D066BFF-BA28-4482-ADF6-0D95251705CD")]
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.CppAddArchiveSerializer()]
    internal class BrowserDialogScopeSetupRequest
    {
        /// <summary>
        /// None of these fields has an initializer, so the parameterless constructor leaves the
        /// enums at zero and PromptResponse null.
        /// </summary>
        private UiPath.Code.Shared.InteropDefines.BrowserDialogScopeDialogTypes m_DialogTypes;
        private bool m_SingleUse;
        private UiPath.Code.Shared.InteropDefines.BrowserDialogResponse m_ConfirmResponse;
        /// <summary>
        /// Unlike most strings in this file this one starts null, not empty, so readers must allow
        /// for null.
        /// </summary>
        private string m_PromptResponse;
        /// <summary>
        /// A parameterless constructor is kept next to the full one so deserializers that need an
        /// empty instance can still create the type.
        /// </summary>
        public BrowserDialogScopeSetupRequest()
        {}
#pragma warning disable CA1801
        /// <summary>
        /// The constructor copies each argument into its field without checks; a null
        /// promptResponse is stored as is.
        /// </summary>
        public BrowserDialogScopeSetupRequest(UiPath.Code.Shared.InteropDefines.BrowserDialogScopeDialogTypes dialogTypes, bool singleUse, UiPath.Code.Shared.InteropDefines.BrowserDialogResponse confirmResponse, string promptResponse)
        {
            m_DialogTypes = dialogTypes;
            m_SingleUse = singleUse;
            m_ConfirmResponse = confirmResponse;
            m_PromptResponse = promptResponse;
        }
#pragma warning restore CA1801

        /// <summary>
        /// The type of dialog to handle.
        /// </summary>
        public UiPath.Code.Shared.InteropDefines.BrowserDialogScopeDialogTypes DialogTypes { get => m_DialogTypes; set => m_DialogTypes = value; }

        /// <summary>
        /// If true, dialog scope will be torn down after the initial dialog it was created to handle was handled.
        /// </summary>
        public bool SingleUse { get => m_SingleUse; set => m_SingleUse = value; }

        /// <summary>
        /// "Answer" for Confirm-type dialogs. Should be ignored by drivers and browser extension.
        /// </summary>
        public UiPath.Code.Shared.InteropDefines.BrowserDialogResponse ConfirmResponse { get => m_ConfirmResponse; set => m_ConfirmResponse = value; }

        /// <summary>
        /// "Answer" to Prompt-type dialogs. Should be ignored by drivers and browser extension.
        /// </summary>
        public string PromptResponse { get => m_PromptResponse; set => m_PromptResponse = value; }


    }


    /// <summary>
    /// Response to set up the response to a Confirm or Prompt-type dialog.
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "F9CE28D4-F33A-48EA-9B46-2080C3CA94B7", CoClassGuid = "D52F6F23-6F53-4114-AA28-05A68691A631")]
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.CppAddArchiveSerializer()]
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.CppAdditionalClassBody(@"BrowserDialogScopeSetupResponse(InteropDefines::BrowserDialogScopeRetCode in_retCode)
    : BrowserDialogScopeSetupResponse(in_retCode, {})
{}")]
    internal class BrowserDialogScopeSetupResponse
    {
        /// <summary>
        /// RetCode has no initializer here, so a default-built response carries the enum's zero
        /// value, not a named failure code.
        /// </summary>
        private UiPath.Code.Shared.InteropDefines.BrowserDialogScopeRetCode m_RetCode;
        /// <summary>
        /// Zero is the default scope ID when none has been assigned.
        /// </summary>
        private uint m_BrowserDialogScopeID;
        public BrowserDialogScopeSetupResponse()
        {}
#pragma warning disable CA1801
        /// <summary>
        /// The C++ helper constructor emitted for this class passes {} for the ID, so a code-only
        /// response carries an ID of zero.
        /// </summary>
        public BrowserDialogScopeSetupResponse(UiPath.Code.Shared.InteropDefines.BrowserDialogScopeRetCode retCode, uint browserDialogScopeID)
        {
            m_RetCode = retCode;
            m_BrowserDialogScopeID = browserDialogScopeID;
        }
#pragma warning restore CA1801

        public UiPath.Code.Shared.InteropDefines.BrowserDialogScopeRetCode RetCode { get => m_RetCode; set => m_RetCode = value; }

        public uint BrowserDialogScopeID { get => m_BrowserDialogScopeID; set => m_BrowserDialogScopeID = value; }


    }


    /// <summary>
    /// Identifies the scope by the ID returned in BrowserDialogScopeSetupResponse.
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "A4F9BB69-CB16-449E-A0AC-B2F52E04AAD2", CoClassGuid = "483FCB12-4EBF-452E-809A-F3924D828A37")]
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.CppAddArchiveSerializer()]
    internal class BrowserDialogScopeCheckRequest
    {
        /// <summary>
        /// Zero when built with the parameterless constructor.
        /// </summary>
        private uint m_BrowserDialogScopeID;
        public BrowserDialogScopeCheckRequest()
        {}
#pragma warning disable CA1801
        public BrowserDialogScopeCheckRequest(uint browserDialogScopeID)
        {
            m_BrowserDialogScopeID = browserDialogScopeID;
        }
#pragma warning restore CA1801

        public uint BrowserDialogScopeID { get => m_BrowserDialogScopeID; set => m_BrowserDialogScopeID = value; }


    }


    /// <summary>
    /// Response detailing whether the dialog the scope was created to handle is still open or not.
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "D89311B1-56FA-4413-B5ED-2AF4EBC754DF", CoClassGuid = "7C39CC8C-F6E8-4076-AA16-CD347128DFD3")]
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.CppAddArchiveSerializer()]
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.CppAdditionalClassBody(@"BrowserDialogScopeCheckResponse(InteropDefines::BrowserDialogScopeRetCode in_retCode)
    : BrowserDialogScopeCheckResponse(in_retCode, {})
{}")]
    internal class BrowserDialogScopeCheckResponse
    {
        /// <summary>
        /// Message starts null, so a response built without arguments has no message text.
        /// </summary>
        private string m_Message;
        /// <summary>
        /// Defaults to CheckFailure, so a response that is never filled in reports failure rather
        /// than success.
        /// </summary>
        private UiPath.Code.Shared.InteropDefines.BrowserDialogScopeRetCode m_RetCode = UiPath.Code.Shared.InteropDefines.BrowserDialogScopeRetCode.CheckFailure;
        public BrowserDialogScopeCheckResponse()
        {}
#pragma warning disable CA1801
        /// <summary>
        /// Callers set the code and message together; the extra C++ constructor passes {} for the
        /// message.
        /// </summary>
        public BrowserDialogScopeCheckResponse(UiPath.Code.Shared.InteropDefines.BrowserDialogScopeRetCode retCode, string message)
        {
            m_RetCode = retCode;
            m_Message = message;
        }
#pragma warning restore CA1801

        public string Message { get => m_Message; set => m_Message = value; }

        public UiPath.Code.Shared.InteropDefines.BrowserDialogScopeRetCode RetCode { get => m_RetCode; set => m_RetCode = value; }


    }


    /// <summary>
    /// Carries the same scope ID that the setup step returned, so the right scope can be removed.
    /// </summary>
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "D3CAAB02-20E2-4CB8-8BEF-3AF00B399A81", CoClassGuid = "37E4A048-E8DE-489F-847F-8D443D07F319")]
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.CppAddArchiveSerializer()]
    internal class BrowserDialogScopeTeardownRequest
    {
        /// <summary>
        /// Zero when built with the parameterless constructor.
        /// </summary>
        private uint m_BrowserDialogScopeID;
        public BrowserDialogScopeTeardownRequest()
        {}
#pragma warning disable CA1801
        public BrowserDialogScopeTeardownRequest(uint browserDialogScopeID)
        {
            m_BrowserDialogScopeID = browserDialogScopeID;
        }
#pragma warning restore CA1801

        public uint BrowserDialogScopeID { get => m_BrowserDialogScopeID; set => m_BrowserDialogScopeID = value; }


    }


    [UiPath.CodeGenerator.Annotations.GeneratorSettings.DriverComClass(InterfaceGuid = "885C5AED-1278-437C-81DA-C149DC1A3183", CoClassGuid = "4C676047-1419-45E4-9837-BCFE69E250D3")]
    [UiPath.CodeGenerator.Annotations.GeneratorSettings.CppAddArchiveSerializer()]
    internal class BrowserDialogScopeTeardownResponse
    {
        /// <summary>
        /// Defaults to TeardownFailure, so an unset response never claims the teardown succeeded.
        /// </summary>
        private UiPath.Code.Shared.InteropDefines.BrowserDialogScopeRetCode m_RetCode = UiPath.Code.Shared.InteropDefines.BrowserDialogScopeRetCode.TeardownFailure;
        public BrowserDialogScopeTeardownResponse()
        {}
#pragma warning disable CA1801
        public BrowserDialogScopeTeardownResponse(UiPath.Code.Shared.InteropDefines.BrowserDialogScopeRetCode retCode)
        {
            m_RetCode = retCode;
        }
#pragma warning restore CA1801

        public UiPath.Code.Shared.InteropDefines.BrowserDialogScopeRetCode RetCode { get => m_RetCode; set => m_RetCode = value; }


    }
}
