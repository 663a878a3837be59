/*
 * Holds a snapshot of license state as settable properties. ToString gives every property as
 * "Name: value" pairs, in an order of its own rather than the declaration order, and runs
 * LicenseCode through Censor.CensorLicenseCode.
 */
using System;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Core.Utilities;

namespace UiPath.Licensing.Library.Extended.Models
{
    public class LicenseSummary
    {
        public RegistrationState RegistrationState { get; set; }

        public string Version { get; set; }

        public long StartDate { get; set; }

        public long EndDate { get; set; }

        public string Email { get; set; }

        public long CheckInterval { get; set; }

        public long NextCheckDate { get; set; }

        public string BundleCode { get; set; }

        public string SubscriptionCode { get; set; }

        public long GracePeriod { get; set; }

        public string ActivationId { get; set; }

        public string LicenseCode { get; set; }

        public string LicenseModel { get; set; }

        public string VersionControl { get; set; }

        public override string ToString()
        {
            // LicenseCode is the only value passed through Censor.CensorLicenseCode; every other
            // value, Email included, is printed as stored.
            return $"{nameof(RegistrationState)}: {RegistrationState}, {nameof(ActivationId)}: {ActivationId}, {nameof(LicenseCode)}: {Censor.CensorLicenseCode(LicenseCode)}, {nameof(LicenseModel)}: {LicenseModel}, {nameof(Version)}: {Version}, {nameof(StartDate)}: {StartDate}, {nameof(EndDate)}: {EndDate}, {nameof(GracePeriod)}: {GracePeriod}, {nameof(Email)}: {Email}, {nameof(CheckInterval)}: {CheckInterval}, {nameof(NextCheckDate)}: {NextCheckDate}, {nameof(BundleCode)}: {BundleCode}, {nameof(SubscriptionCode)}: {SubscriptionCode}, {nameof(VersionControl)}: {VersionControl}";
        }
    }
}
