namespace UiPath.Orchestrator.Core.Model.Management
{
    /// <summary>
    /// A table of the database model.
    /// </summary>
    public class TableInfo
    {
    }
}
