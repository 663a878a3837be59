namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The add-ins and tools that the studio installs beside itself; the installer's hooks remove
    /// and repair them.
    /// </summary>
    public interface IToolsService
    {
        void RemoveExcelAddIn();

        void RepairExcelAddIn();
    }
}
