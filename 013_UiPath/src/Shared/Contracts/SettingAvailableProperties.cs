namespace UiPath.Shared.Contracts
{
    /// <summary>
    /// Available Setting Property Values
    /// </summary>
    [Flags]
    internal enum SettingAvailableProperties
    {
        /// <summary>
        /// Flags, so IsDesignTime and RequiresPackageReload can be set together, giving the value
        /// 3.
        /// </summary>
        None = 0,
        IsDesignTime = 1,
        RequiresPackageReload = 2,
    }
}
