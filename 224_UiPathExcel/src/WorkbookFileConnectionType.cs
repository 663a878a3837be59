/*
 * Chooses XML with Interop as fallback, XML alone, or Interop alone; the fallback mode is the
 * default value.
 */
namespace UiPath.Excel;

public enum WorkbookFileConnectionType
{
    XmlWithInteropFallback,
    XmlOnly,
    InteropOnly,
}
