namespace UiPath.Studio.App.License
{
    /// <summary>The studio's licence as its services read it.</summary>
    public interface ILicenseInfoService
    {
        /// <summary>The licence as the licence service last read it.</summary>
        StudioLicense License { get; }
    }
}
