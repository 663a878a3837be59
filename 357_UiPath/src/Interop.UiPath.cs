/*
 * Declares two int-backed enumerations: a licence status code, where zero and positive values name
 * a product state and negative values name a failure, and a three-member set of final-key options.
 */
namespace UiPath
{
    /// <summary>
    /// Values are explicit and not contiguous: non-negative members run 0 to 5, while negatives
    /// cover -1 to -8, -50, -110 to -117 and -200, so tests should name members rather than assume
    /// ranges.
    /// </summary>
    public enum UiLicenceStatus : int
    {
        UI_LIC_STATUS_PROD_UNDETERMINED = 0,
        UI_LIC_STATUS_PROD_AUTHORIZED = 1,
        UI_LIC_STATUS_PROD_INTRIAL = 2,
        UI_LIC_STATUS_PROD_CONCURRENT = 3,
        UI_LIC_STATUS_PROD_DAEMON_NETWORK = 4,
        UI_LIC_STATUS_PROD_DAEMON_LONG_TERM = 5,
        /// <summary>
        /// Listed first although it is the lowest value; member order does not change any numeric
        /// value.
        /// </summary>
        UI_LIC_STATUS_PROD_TOO_MANY_HEARTBEATS_MISSED = -200,
        UI_LIC_STATUS_PROD_DUPLICATE_DEVICE_ID = -117,
        UI_LIC_STATUS_PROD_TRIAL_EXPIRED = -116,
        UI_LIC_STATUS_PROD_NUMBER_OF_ACTIVATIONS_EXCEEDED = -115,
        UI_LIC_STATUS_PROD_LICENSE_NUMBER_INACTIVE = -114,
        UI_LIC_STATUS_PROD_TRIAL_EXPIRED_SERVER = -113,
        UI_LIC_STATUS_PROD_COMPUTER_ID_ACTIVATED_TOO_MANY = -112,
        UI_LIC_STATUS_PROD_INVALID_TRIAL_PERIOD = -111,
        UI_LIC_STATUS_PROD_PRODUCT_INACTIVE = -110,
        UI_LIC_STATUS_PROD_NO_AVAILABLE_LICENSE = -50,
        UI_LIC_STATUS_PROD_INVALID_PRODUCT_STATE = -8,
        UI_LIC_STATUS_PROD_INVALID_SYSTEM_DATE = -7,
        UI_LIC_STATUS_PROD_RETURNED_LICENSE = -6,
        UI_LIC_STATUS_PROD_INVALID_LICENSE = -5,
        UI_LIC_STATUS_PROD_PRODUCT_NOT_FOUND = -4,
        UI_LIC_STATUS_PROD_NOT_AUTHORIZED = -3,
        UI_LIC_STATUS_PROD_SYSTEM_TIME_TAMPERING = -2,
        UI_LIC_STATUS_PROD_PRODEXPIRED = -1
    }

    /// <summary>
    /// Without a Flags attribute, OR-ing 1 and 2 gives 3, which no member names.
    /// </summary>
    public enum __MIDL___MIDL_itf_UiPath_0000_0000_0001 : int
    {
        UiSiebelEmptyFlags = 0,
        UiSendFinalEnterKey = 1,
        UiSendFinalTabKey = 2
    }
}
