namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// A raw element that is a cell of a data table, named by its column.
    /// </summary>
    internal interface IRawDataTableElement : IRawElement
    {
        string ColumnName { get; }
    }
}
