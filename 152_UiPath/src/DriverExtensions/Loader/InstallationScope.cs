namespace UiPath.DriverExtensions.Loader
{
    /// <summary>
    /// Describes if the extension should be installed per computer or per user.
    /// </summary>
    public enum InstallationScope
    {
        /// <summary>
        /// Enum members are passed on by name, so the order is not relied on.
        /// </summary>
        User,
        Admin,
        AdminMSI,
        PerUser,
    }
}
