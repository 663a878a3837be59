// Plain stand-in for the licensing vendor's native client library, which is not here: the
// library refuses every licence. Opening it and every licence call answer "not licensed"
// (-1094), nothing is ever activated, no certificate or code comes back, and the analytics calls
// are accepted with no effect.
using System;

namespace UiPath.Core.Nalpeiron
{
    public static class NalpeironWrapper
    {
        const int NotLicensed = -1094;

        public static int NalpLibOpen(byte[] configuration) { return NotLicensed; }
        public static int NalpLibClose() { return 0; }
        public static int NalpGetErrorMsg(int code, out IntPtr message) { message = IntPtr.Zero; return 0; }
        public static void NSLFree(IntPtr memory) { }

        public static int NSLValidateLibrary(int customerId, int productId) { return NotLicensed; }
        public static int NSLGetLicense(byte[] licenseCode, ref int status, byte[] userData) { status = 0; return NotLicensed; }
        public static int NSLReturnLicense(byte[] licenseCode, ref int status) { status = 0; return NotLicensed; }
        public static int NSLGetComputerID(out IntPtr computerId) { computerId = IntPtr.Zero; return NotLicensed; }
        public static int NSLGetLicenseStatus(out int status) { status = 0; return NotLicensed; }
        public static int NSLGetFeatureStatus(byte[] feature, ref int status) { status = 0; return NotLicensed; }
        public static int NSLGetLicenseCode(out IntPtr code) { code = IntPtr.Zero; return NotLicensed; }
        public static int NSLGetLeaseExpSec(ref int secondsRemaining, ref int expireDate) { secondsRemaining = 0; expireDate = 0; return NotLicensed; }
        public static int NSLGetTrialExpSec(ref int secondsRemaining, ref int expireDate) { secondsRemaining = 0; expireDate = 0; return NotLicensed; }
        public static int NSLGetMaintExpSec(ref int secondsRemaining, ref int expireDate) { secondsRemaining = 0; expireDate = 0; return NotLicensed; }
        public static int NSLGetSubExpSec(ref int secondsRemaining, ref int expireDate) { secondsRemaining = 0; expireDate = 0; return NotLicensed; }
        public static int NSLGetUDFValue(byte[] key, out IntPtr value) { value = IntPtr.Zero; return NotLicensed; }
        public static int NSLPutUDFValue(byte[] key, byte[] value) { return NotLicensed; }
        public static int NSLGetActivationCertReq(byte[] licenseCode, byte[] userData, out IntPtr certificate) { certificate = IntPtr.Zero; return NotLicensed; }
        public static int NSLGetDeactivationCertReq(byte[] licenseCode, out IntPtr certificate) { certificate = IntPtr.Zero; return NotLicensed; }
        public static int NSLImportCertificate(byte[] licenseCode, ref int status, byte[] certificate) { status = 0; return NotLicensed; }
        public static int NSLTestConnection() { return NotLicensed; }
        public static int NSLCheckoutFeature(byte[] feature, ref int status, byte[] licenseCode) { status = 0; return NotLicensed; }
        public static int NSLReturnFeature(byte[] feature, byte[] licenseCode) { return NotLicensed; }

        public static int NSAGetPrivacy() { return 0; }
        public static void NSASetPrivacy(int privacy) { }
        public static int NSASysInfo(byte[] userName, byte[] culture, byte[] version, byte[] edition, byte[] build, byte[] licenseStatus, byte[] clientData, ref uint errorCode) { errorCode = 0; return 0; }
        public static void NSAAppStart(byte[] userName, byte[] clientData, ref uint errorCode) { errorCode = 0; }
        public static void NSAAppStop(byte[] userName, byte[] clientData, ref uint errorCode) { errorCode = 0; }
        public static void NSAFeatureStart(byte[] userName, byte[] feature, byte[] clientData, ref uint errorCode) { errorCode = 0; }
        public static void NSAFeatureStop(byte[] userName, byte[] feature, byte[] clientData, ref uint errorCode) { errorCode = 0; }
    }
}
