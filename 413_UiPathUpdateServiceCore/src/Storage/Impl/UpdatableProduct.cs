namespace UiPath.UpdateService.Core.Storage.Impl
{
    /// <summary>
    /// A product that the update service installs, with the file its installer writes its log to.
    /// </summary>
    internal class UpdatableProduct
    {
        public string LogsFilePath { get; set; }
    }
}
