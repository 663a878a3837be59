namespace UiPath.Service.Core
{
    /// <summary>
    /// The sessions that unattended jobs run in, handed to the server's notification processor.
    /// </summary>
    public interface IUnattendedSessions
    {
    }

    public sealed class UnattendedSessions : IUnattendedSessions
    {
    }
}
