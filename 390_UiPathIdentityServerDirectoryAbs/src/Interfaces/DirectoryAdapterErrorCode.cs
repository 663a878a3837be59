namespace UiPath.IdentityServer.Directory.Abstractions.Interfaces
{
    /// <summary>
    /// Codes carried by DirectoryAdapterException; None is zero, the enum default.
    /// </summary>
    public enum DirectoryAdapterErrorCode
    {
        None = 0
    }
}
