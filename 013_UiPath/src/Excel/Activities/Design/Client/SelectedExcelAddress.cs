/*
 * Holds a selected Excel location: file path, sheet, local address and a border rectangle.
 */
namespace UiPath.Excel.Activities.Design.Client;

public class SelectedExcelAddress
{
    public string? FilePath { get; set; }
    public string? SheetName { get; set; }
    public string? LocalAddress { get; set; }
    public System.Drawing.Rectangle Border { get; set; }
}
