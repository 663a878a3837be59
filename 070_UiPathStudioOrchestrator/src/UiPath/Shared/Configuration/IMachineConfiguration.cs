namespace UiPath.Shared.Configuration
{
    /// <summary>
    /// How the product is installed on this machine.
    /// </summary>
    public interface IMachineConfiguration
    {
        /// <summary>True when the robot runs as a machine-wide service rather than per user.</summary>
        bool IsServiceInstalled { get; }
    }
}
