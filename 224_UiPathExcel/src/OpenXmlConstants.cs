/*
 * Names the OpenXML attribute the code reads for a row's id.
 */
namespace UiPath.Excel
{
     static class OpenXmlConstants
    {
        public static readonly string RowIdAttributeName = "r";
    }
}
