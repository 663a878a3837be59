namespace UiPath.Studio.Contracts
{
    public static class BusyServiceExtensions
    {
        /// <summary>Whether the open project is busy with a long operation (the commands that work on it wait meanwhile).</summary>
        public static bool IsProjectBusy(this IBusyService busyService) => busyService?.IsBusy == true;
    }
}
