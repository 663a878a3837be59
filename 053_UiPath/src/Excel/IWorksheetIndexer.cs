/*
 * Gets a worksheet handle by name; read-only.
 */
using System.Xml.Serialization;
using System.Activities.Statements;

namespace UiPath.Excel
{
    public interface IWorksheetIndexer
    {
        WorksheetQuickHandle this[string name] { get; }
    }
}
