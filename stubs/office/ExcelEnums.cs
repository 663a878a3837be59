// Stand-in for the Office shared library's enumerations that the Excel parts (053, 224) use; no Office runs here.
namespace Microsoft.Office.Core
{
    public enum MsoAutomationSecurity
    {
        msoAutomationSecurityByUI,
        msoAutomationSecurityForceDisable,
        msoAutomationSecurityLow
    }

    public enum MsoChartElementType
    {
        msoElementDataLabelNone,
        msoElementDataLabelShow
    }

    public enum MsoEncoding
    {
        msoEncodingUTF8
    }
}
