namespace UiPath.UpdateService.Core.Services.Impl
{
    /// <summary>
    /// A running process name and how many instances of it run.
    /// </summary>
    internal class ProcessData
    {
        public string Name { get; set; }

        public int Count { get; set; }
    }
}
