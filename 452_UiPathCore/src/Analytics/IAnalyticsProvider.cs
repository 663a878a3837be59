namespace UiPath.Core.Analytics
{
    /// <summary>
    /// Usage-reporting contract. Entry methods return Licensing.ErrorCode, Ok (0) on success and a
    /// negative code otherwise; the usage methods return nothing, so callers get no error code from
    /// them. Start and Stop bracket a span of activity time, for the app or for one feature named
    /// by string or by Licensing.Permission.
    /// </summary>
    public interface IAnalyticsProvider
    {

        #region Entry Lib

        /// <summary>
        /// Initializes the analytics utility.
        /// </summary>
        /// <param name="configFile">The configuration file. Defaults to NULL.</param>
        /// <returns>An error code.</returns>
        Licensing.ErrorCode Initialize(string configFile = null);

        /// <summary>
        /// Releases the analytics utility.
        /// </summary>
        /// <returns>An error code.</returns>
        Licensing.ErrorCode Release();

        /// <summary>
        /// Sends the Robot's edition and the license status.
        /// </summary>
        /// <param name="edition">The Robot's edition.</param>
        /// <param name="licenseStatus">The license status.</param>
        /// <returns>An error code.</returns>
        Licensing.ErrorCode SendInfo(string edition, Licensing.LicenseStatus licenseStatus = Licensing.LicenseStatus.Undetermined);

        #endregion // Entry Lib

        #region Usage Lib

        /// <summary>
        /// Starts reporting of app activity time.
        /// </summary>
        void AppStart();

        /// <summary>
        /// Stops reporting of app activity time.
        /// </summary>
        void AppStop();

        /// <summary>
        /// Starts reporting of activity time for the specified feature.
        /// </summary>
        void FeatureStart(string feature);

        /// <summary>
        /// Stops reporting of activity time for the specified feature.
        /// </summary>
        void FeatureStop(string feature);

        /// <summary>
        /// Starts reporting of activity time for the specified feature.
        /// </summary>
        void FeatureStart(Licensing.Permission permission);

        /// <summary>
        /// Stops reporting of activity time for the specified feature.
        /// </summary>
        void FeatureStop(Licensing.Permission permission);

        #endregion // Usage Lib
    }
}
