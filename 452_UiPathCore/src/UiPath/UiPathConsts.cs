namespace UiPath
{
    public class UiPathConsts
    {
        /// <summary>
        /// Name of the localization source registered at startup and used by every L() lookup in
        /// this module.
        /// </summary>
        public const string LocalizationSourceName = "UiPath";

        /// <summary>
        /// Name of the cache that holds each tenant's stored licence text, keyed by tenant id.
        /// </summary>
        public const string PerTenantLicenseCacheName = "PerTenantLicense";
    }
}
