namespace UiPath.Core.BackgroundJobs.Interfaces
{
    /// <summary>
    /// A system job that the scheduler runs by its descriptor's cron trigger, with its arguments
    /// as text.
    /// </summary>
    public interface ISystemJob
    {
        void Execute(string args);
    }
}
