namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{
    /// <summary>
    /// Shows the Office interop repair window (the -RepairOfficeInterop run).
    /// </summary>
    internal interface IOfficeRepairExecutor : IExecutor
    {
    }
}
