/*
 * Holds a cell's text value together with its parsed address.
 */
namespace UiPath.Excel.OpenXml
{
    internal class OpenXmlCell
    {
        public string Value { get; set; }
        public OpenXmlCellAddress Address { get; set; }
    }
}
