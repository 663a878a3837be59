namespace UiPath.Core.Licensing
{
    /// <summary>
    /// Describes the license status to be reported
    /// </summary>
    public enum LicenseStatus
    {
        /// <summary>
        /// The license status could not be determined
        /// </summary>
        [ExtraInfo("Undetermined")]
        Undetermined = 0,

        /// <summary>
        /// The license is active
        /// </summary>
        [ExtraInfo("Active License")]
        ActiveLicense,

        /// <summary>
        /// The product is in trial mode
        /// </summary>
        [ExtraInfo("Active Trial")]
        ActiveTrial,

        /// <summary>
        /// Online concurrent license type
        /// </summary>
        [ExtraInfo("Online Concurrent License")]
        OnlineConcurrentLicense,

        /// <summary>
        /// Network license type, where the service is a machine on the LAN
        /// </summary>
        [ExtraInfo("Daemon Network License")]
        DaemonNetworkLicense,

        /// <summary>
        /// Long term license type, where the service is active for several days before requiring the heartbeat
        /// </summary>
        [ExtraInfo("Daemon Long Term License")]
        DaemonLongTermLicense,

        /// <summary>
        /// The license is expired
        /// </summary>
        [ExtraInfo("License Expired")]
        LicenseExpired = -1,

        /// <summary>
        /// The license was tempered by changing the system date
        /// </summary>
        [ExtraInfo("System Time Tampering")]
        SystemTimeTampering = -2,

        /// <summary>
        /// The product is not authorized
        /// </summary>
        [ExtraInfo("Product Not Authorized")]
        ProductNotAuthorized = -3,

        /// <summary>
        /// The product could not be found
        /// </summary>
        [ExtraInfo("Product Not Found")]
        ProductNotFound = -4,

        /// <summary>
        /// The license code is invalid
        /// </summary>
        [ExtraInfo("Invalid License")]
        InvalidLicense = -5,

        /// <summary>
        /// The license was returned to the server
        /// </summary>
        [ExtraInfo("License Returned To Server")]
        ReturnedLicense = -6,

        /// <summary>
        /// Invalid system date
        /// </summary>
        [ExtraInfo("Invalid System Date")]
        InvalidSystemDate = -7,

        /// <summary>
        /// The product state is invalid
        /// </summary>
        [ExtraInfo("Invalid Product State")]
        InvalidProductState = -8,

        /// <summary>
        /// No available licenses are available to be checked out from the server
        /// </summary>
        [ExtraInfo("No Available License")]
        NoAvailableLicense = -50,

        /// <summary>
        /// The product was deactivated
        /// </summary>
        [ExtraInfo("Product Inactive")]
        ProductInactive = -110,

        /// <summary>
        /// Trial is not allowed because the code was already activated
        /// </summary>
        [ExtraInfo("Invalid Trial Period")]
        InvalidTrialPeriod = -111,

        /// <summary>
        /// The machine has already been activated using the specified code
        /// </summary>
        [ExtraInfo("Device ID already activated, trial not allowed after code activation")]
        DeviceAlreadyActivated = -112,

        /// <summary>
        /// The server trial is expired
        /// </summary>
        [ExtraInfo("Server License Expired")]
        TrialExpiredServer = -113,

        /// <summary>
        /// The license code was deactivated
        /// </summary>
        [ExtraInfo("License Code Is Inactive")]
        LicenseNumberInactive = -114,

        /// <summary>
        /// The number of allowed activations was exceeded
        /// </summary>
        [ExtraInfo("Number Of Allowed Activations Exceeded")]
        NumberOfActivationsExceeded = -115,

        /// <summary>
        /// The subscription is expired
        /// </summary>
        [ExtraInfo("Subscription Expired")]
        SubscriptionExpired = -116,

        /// <summary>
        /// Indicates that two running instances have the same device ID
        /// </summary>
        [ExtraInfo("Duplicate Device Id")]
        DuplicateDeviceId = -117,

        /// <summary>
        /// Indicates that the client missed heartbeats, so the floating must be returned
        /// </summary>
        [ExtraInfo("Too Many Heartbeats Missed")]
        TooManyHeartbeatsMissed = -200,
    }
}
