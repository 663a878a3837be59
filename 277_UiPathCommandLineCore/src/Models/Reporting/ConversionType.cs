/*
 * Test report formats; Uipath is zero, so it is the default value.
 */
namespace UiPath.CommandLine.Core.Models.Reporting;

public enum ConversionType
{
    Junit = 1,
    Uipath = 0,
    BadType = -1,
}
