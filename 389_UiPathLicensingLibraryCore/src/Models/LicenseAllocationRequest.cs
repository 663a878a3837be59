/*
 * Product and license type sent with the newer AllocateAsync overloads.
 */
namespace UiPath.Licensing.Library.Core.Models
{
    public class LicenseAllocationRequest
    {
        public string Product { get; set; }
        public string LicenseType { get; set; }
    }
}
