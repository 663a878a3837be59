namespace UiPath.PackageExplorer.Core.Models
{
    /// <summary>
    /// The user's setting: the packages whose licence agreement was accepted.
    /// </summary>
    public sealed class AcceptedLicenseAgreement
    {
        public Package[] Packages { get; set; }
    }
}
