namespace UiPath.Studio.App.License
{
    /// <summary>The studio's licence as its services read it.</summary>
    public interface ILicenseInfoService
    {
    }
}
