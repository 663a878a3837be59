// Stand-in for the UI-automation library's enumerations (see the csproj): the values that part 275 names.
namespace UiPath.UIAutomationNext.Enums
{
    /// <summary>The browser that shows a node, or none for a desktop application.</summary>
    public enum NBrowserType { None, Unknown, NativeBrowser, Edge, Chrome, Firefox, Undefined }

    /// <summary>The kind of a UI element, as the detection tells it.</summary>
    public enum UIElementType
    {
        Unknown, Undefined, Element, Text, RawText, TextNode, ClickableText, Label, Link, Icon, Image, InfoBox,
        Button, CheckBox, Checkbox, CheckboxGroup, Toggle, Radio, RadioButton, RadioButtonGroup,
        Input, InputBox, InputComponent, InputField, InputText, TextBox, TextField, FormField,
        ComboBox, Combobox, ComboboxItem, DropDown, Dropdown, Select, Listbox, List, ItemList, Item, Lookup,
        Table, ComplexTable, Row, TableRow, Container, Group,
    }

    /// <summary>How input reaches the target.</summary>
    public enum InputMethod { Default, Hardware, Simulate, NoSimulate, FullSimulation, SendWindowMessages, WinMessages, CursorOnTarget, Debugger }

    /// <summary>A point of a rectangle.</summary>
    public enum NPosition { Center, TopLeft, Top, BottomLeft, BottomRight, L }

    /// <summary>Whether an input activity clicks its target first.</summary>
    public enum NClickMode { DoNotClick, Empty, DoFallback }

    /// <summary>Whether and how a field is emptied before typing.</summary>
    public enum NEmptyFieldMode { None, DoNotEmpty, Empty, SingleLine, MultiLine, SingleEvents }

    /// <summary>How the cursor moves to its target.</summary>
    public enum CursorMotionType { Instant, Smooth }

    /// <summary>A browser extension of the UI driver.</summary>
    public enum ExtensionType { Chrome, Edge, Firefox, EdgeHtml, JavaAccessBridge, Citrix, Vdi, Excel }

    /// <summary>Whether a browser extension is installed.</summary>
    public enum ExtensionInstallationStatus { NotInstalled, Installed, Integrated, Unavailable }

    /// <summary>The activity that an element is selected for.</summary>
    public enum SelectionActivityType { Unknown, Click, GetText, Type, SetValue, Semantic }

    /// <summary>What a selected element is for.</summary>
    public enum SelectionElementPurpose { None, GetElement, ClickOnCombobox, Ui }

    /// <summary>The colours of a highlight.</summary>
    public enum HighlightColorScheme { Default, Preview, Error }

    /// <summary>What the driver looks for at a point of the screen.</summary>
    public enum SelectionType { Element, Window, Region }

    /// <summary>How a screenshot is taken.</summary>
    public enum TakeScreenshotMode { Auto, CdpByContext, CdpByNode, PrintWindow, PrintWindowWithWindowUnderlay, VirtualScreeen, WindowUnderlay }
}
