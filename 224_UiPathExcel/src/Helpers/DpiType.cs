namespace UiPath.Excel.Helpers;

public enum DpiType
{
    /// <summary> The current effective DPI. This value is dependent on the DPI compatibility mode set on the Window. </summary>
    Effective = 0,

    /// <summary> The Angular DPI. This DPI ensures that content is rendered at the same physical size on every device. </summary>
    Angular = 1,

    /// <summary> The raw DPI. The pixel density of the display. </summary>
    Raw = 2,
}
