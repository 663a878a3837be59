namespace UiPath.Robot.Core
{
    /// <summary>
    /// A process that the robot started through <see cref="IProcessControl"/>.
    /// </summary>
    public interface ISystemProcess
    {
        void Kill();
    }
}
