namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A handler of a group of the studio's command-line verbs.
    /// </summary>
    public interface ICommandLineHandler
    {
    }

    /// <summary>
    /// Runs the studio's command line through the handlers registered with it.
    /// </summary>
    public interface ICommandLineService
    {
        void Register(ICommandLineHandler handler);
    }
}
