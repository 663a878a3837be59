namespace UiPath.Core.Licensing
{
    /// <summary>
    /// Defines the operations of a license provider
    /// </summary>
    internal interface ILicenseProvider
    {
        /// <summary>
        /// Sets up the license provider
        /// </summary>
        /// <param name="configFile">The Licensing configuration file</param>
        /// <returns>The result of the operation</returns>
        ErrorCode Initialize(string configFile = null);

        /// <summary>
        /// Releases license provider resources
        /// </summary>
        /// <returns>The result of the operation</returns>
        ErrorCode Release();

        /// <summary>
        /// Registers an online license or offline activation 
        /// </summary>
        /// <param name="licenseCode">The license code to register</param>
        /// <param name="userRegData">The user data. All fields of the UserData class must be specified.</param>
        /// <param name="licenseStatus">The license status</param>
        /// <returns>The result of the operation</returns>
        ErrorCode Register(string licenseCode, UserData userRegData, out LicenseStatus licenseStatus);

        /// <summary>
        /// Unregisters a license
        /// </summary>
        /// <param name="licenseStatus">The license status</param>
        /// <param name="code">The code to unregister, optional</param>
        /// <returns>The result of the operation</returns>
        ErrorCode Unregister(out LicenseStatus licenseStatus, string code = null);

        /// <summary>
        /// Retrieves the error description corresponding to the specified errorCode argument
        /// </summary>
        /// <param name="code">The error code</param>
        /// <returns>The error description</returns>
        string GetErrorDescription(ErrorCode code);

        /// <summary>
        /// Performs an online refresh of the license
        /// </summary>
        /// <returns>The result of the operation</returns>
        ErrorCode ServerRefresh();

        /// <summary>
        /// Retrieves the unique ID of the computer
        /// </summary>
        /// <param name="computerId">The computer unique ID</param>
        /// <returns>The result of the operation</returns>
        ErrorCode GetComputerId(out string computerId);

        /// <summary>
        /// Retrieves the current license status
        /// </summary>
        /// <param name="licenseStatus">The license status</param>
        /// <returns>The result of the operation</returns>
        ErrorCode GetLicenseStatus(out LicenseStatus licenseStatus);

        /// <summary>
        /// Retrieves the current license/trial feature status
        /// </summary>
        /// <param name="feature">The feature name</param>
        /// <param name="featureStatus">The feature status</param>
        /// <returns>The result of the operation</returns>
        ErrorCode GetFeatureStatus(string feature, out FeatureStatus featureStatus);

        /// <summary>
        /// Retrieves the registered license code
        /// </summary>
        /// <param name="licenseCode">The license code</param>
        /// <returns>The result of the operation</returns>
        ErrorCode GetLicenseCode(out string licenseCode);

        /// <summary>
        /// Retrieves the license expire date
        /// </summary>
        /// <param name="secondsRemaining">The number of seconds remaining to license expiration</param>
        /// <param name="expireDate">The license expiration date</param>
        /// <returns>The result of the operation</returns>
        ErrorCode GetLicenseExpireDate(out int secondsRemaining, out int expireDate);

        /// <summary>
        /// Retrieves the trial expire date
        /// </summary>
        /// <param name="secondsRemaining">The number of seconds remaining to trial expiration</param>
        /// <param name="expireDate">Expiration date for trial</param>
        /// <returns>The result of the operation</returns>
        ErrorCode GetTrialExpireDate(out int secondsRemaining, out int expireDate);

        /// <summary>
        /// Retrieves the maintainance expire date
        /// </summary>
        /// <param name="secondsRemaining">The number of seconds remaining to maintainance expiration</param>
        /// <param name="expireDate">The maintainance expiration date</param>
        /// <returns>The result of the operation</returns>
        ErrorCode GetMaintainanceExpireDate(out int secondsRemaining, out int expireDate);

        /// <summary>
        /// Retrieves the license expire date for subscriptions
        /// </summary>
        /// <param name="secondsRemaining">The number of seconds remaining to subscription expiration</param>
        /// <param name="expireDate">The subscription expiration date</param>
        /// <returns>The result of the operation</returns>
        ErrorCode GetSubscriptionExpireDate(out int secondsRemaining, out int expireDate);

        /// <summary>
        /// Retrieves a user key
        /// </summary>
        /// <param name="key">The identification key</param>
        /// <param name="value">The value of the identification key</param>
        /// <returns>The result of the operation</returns>
        ErrorCode GetUserData(string key, out string value);

        /// <summary>
        /// Sets the user key
        /// </summary>
        /// <param name="key">The key name</param>
        /// <param name="value">The key value</param>
        /// <returns>The result of the operation</returns>
        ErrorCode SetUserData(string key, string value);

        /// <summary>
        /// Retrieves the offline activation certificate that has be used to activate the product
        /// </summary>
        /// <param name="licenseCode">The product license code</param>
        /// <param name="userData">The user data</param>
        /// <param name="certificate">The certificate</param>
        /// <returns>The result of the operation</returns>
        ErrorCode GetOfflineActivationCert(string licenseCode, UserData userData, out string certificate);

        /// <summary>
        /// Retrieves the offline deactivation certificate that has be used to deactivate the product
        /// </summary>
        /// <param name="licenseCode">The product license code</param>
        /// <param name="certificate">The certificate</param>
        /// <returns>The result of the operation</returns>
        ErrorCode GetOfflineDeactivationCert(string licenseCode, out string certificate);

        /// <summary>
        /// Imports a certificate used to offline activate or deactivate the product
        /// </summary>
        /// <param name="licenseCode">The product license code</param>
        /// <param name="certificate">The certificate file</param>
        /// <param name="licenseStatus">The license status</param>
        /// <returns>The result of the operation</returns>
        ErrorCode ImportOfflineCertificate(string licenseCode, string certificate, out LicenseStatus licenseStatus);

        /// <summary>
        /// Pings the server
        /// </summary>
        /// <returns>The result of the operation</returns>
        ErrorCode Ping();

        /// <summary>
        /// Claims the named feature and reports its resulting status through featureStatus. Unlike
        /// GetFeatureStatus, which only reads a status, this call is paired with ReleaseFeature, so
        /// each successful checkout should be matched by a ReleaseFeature call with the same
        /// featureName. Feature names here are the same kind of string GetFeatureStatus takes. The
        /// outcome comes back as an ErrorCode, whose text can be fetched with GetErrorDescription.
        /// featureStatus is assigned on every normal return, because C# requires out parameters to
        /// be set, so callers should check the returned ErrorCode before trusting it.
        /// </summary>
        ErrorCode CheckoutFeature(string featureName, out FeatureStatus featureStatus);

        /// <summary>
        /// Gives back a feature previously claimed with CheckoutFeature, matched by featureName. It
        /// returns an ErrorCode like the other operations, so a failed release can be reported
        /// through GetErrorDescription. Callers that checked out several features release each one
        /// separately, because only a single name is taken per call.
        /// </summary>
        ErrorCode ReleaseFeature(string featureName);

        /// <summary>
        /// Removes the provider's files. This is the only operation here that returns a bool rather
        /// than an ErrorCode, so a failure carries no code that GetErrorDescription could describe.
        /// Callers that need a reason for the failure must find it elsewhere, and callers that only
        /// test the result should treat false as "not cleared". Because it has no parameters, it
        /// acts on whatever files the provider itself manages.
        /// </summary>
        bool ClearFiles();
    }
}
