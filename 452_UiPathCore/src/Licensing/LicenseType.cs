namespace UiPath.Core.Licensing
{
    /// <summary>
    /// Specifies the license types
    /// </summary>
    public enum LicenseType : byte
    {
        /// <summary>
        /// No license type
        /// </summary>
        [ExtraInfo("None")]
        None = 0,

        /// <summary>
        /// Perpetual license. Lifetime, no expiration is set.
        /// </summary>
        [ExtraInfo("Perpetual License")]
        Perpetual,

        /// <summary>
        /// Development subscription license. Expires after given period.
        /// </summary>
        [ExtraInfo("Subscription License")]
        Subscription,

        /// <summary>
        /// License with a set expiration date
        /// </summary>
        [ExtraInfo("Expire Date License")]
        ExpireDate,
    }
}
