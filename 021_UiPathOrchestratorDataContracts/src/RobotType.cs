namespace UiPath.Orchestrator.DataContracts
{
    /// <summary>
    /// Licensing kind of a robot (stored as its number, e.g. in RobotLicenses.RobotType).
    /// </summary>
    public enum RobotType
    {
        NonProduction,
        Attended,
        Unattended,
        Development,
        Studio,
        StudioX,
        StudioPro,
        HeadlessProduction,
        HeadlessDevelopment
    }
}
