namespace UiPath.Orchestrator.Licensing.Enums
{
    /// <summary>
    /// What a robot licence is counted against; stored as its number (RobotLicenses.Scope). The
    /// sources name none of its members.
    /// </summary>
    public enum LicenseScope
    {
    }
}
