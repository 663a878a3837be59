namespace UiPath.Robot.Core
{
    /// <summary>
    /// The group that the processes of one robot operation join when <see cref="IProcessControl"/>
    /// starts them, so that they are killed together when the operation ends.
    /// </summary>
    public sealed class AutoKillProcessGroup
    {
    }
}
