namespace UiPath.Core.Enums
{
    /// <summary>
    /// Selects which of the two audit mechanisms is used.
    /// </summary>
    public enum AuditVersion
    {
        /// <summary>
        /// Old Audit
        /// </summary>
        Abp = 0,

        /// <summary>
        /// New Audit
        /// </summary>
        Uow = 1
    }
}
