namespace UiPath
{
    public class UiPathConsts
    {
        /// <summary>
        /// Name of the localization source registered at startup and used by every L() lookup in
        /// this module.
        /// </summary>
        public const string LocalizationSourceName = "UiPath";
    }
}
