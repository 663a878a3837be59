using System.Collections.Generic;
using System.Linq;
using UiPath.Licensing.Library.Core.Models;

namespace UiPath.Studio.App.License
{
    /// <summary>The studio's edition: the free one, or one with a paid licence.</summary>
    public enum Edition
    {
        Community,
        Premium,
    }

    /// <summary>Where the licence came from.</summary>
    public enum LicenseProvider
    {
        Local,
        LicensingService,
        Orchestrator,
    }

    /// <summary>
    /// The studio's licence as the licence service last read it: its edition, where it came from,
    /// its registration state, the products it covers and, for an unusable one, why.
    /// </summary>
    public class StudioLicense
    {
        public Edition Edition { get; set; }

        public LicenseProvider Provider { get; set; }

        public RegistrationState RegistrationState { get; set; }

        public IReadOnlyCollection<string> Products { get; set; } = new string[0];

        public string ErrorMessage { get; set; }

        /// <summary>A usable registration that covers a studio product.</summary>
        public bool HasActiveStudioLicense() => RegistrationState.IsActiveState() && Products.HasStudioProduct();

        /// <summary>A paid edition (an enterprise licence or a staff one), read from the edition alone.</summary>
        public bool IsEnterpriseOrUiPathersEdition() => Edition == Edition.Premium;
    }

    public static class StudioLicenseExtensions
    {
        /// <summary>Positive registration states are usable ones (zero is none, negative unusable).</summary>
        public static bool IsActiveState(this RegistrationState state) => (int)state > 0;

        /// <summary>Whether one of the products is a studio.</summary>
        public static bool HasStudioProduct(this IEnumerable<string> products) =>
            products?.Any(p => p != null && p.IndexOf("Studio", System.StringComparison.OrdinalIgnoreCase) >= 0) == true;
    }
}
