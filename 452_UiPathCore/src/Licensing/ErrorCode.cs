/*
 * Result codes returned by the licensing and analytics calls. Zero means success and every other
 * member is negative; two of them carry an ExtraInfo message for display.
 */
namespace UiPath.Core.Licensing
{
    public enum ErrorCode
    {
        Ok = 0,

        NotValid = -1,

        InvalidCertificate = -1055,
        LicfileCorrupt = -1089,
        NotLicensed = -1094,
        CertificateRequestAlreadyMade = -1121,

        // TAG codes
        LookupOfTagFailed = -6003,


        [ExtraInfo("Invalid license number.")]
        SOAPInvalidLicenseNumber = -4212,

        [ExtraInfo("Error connecting to activation server. Please use offline activation.")]
        SOAPCannotConnectToHost = -4304,

    }
}
