/*
 * Holds the identifier an adapter returns about itself from GetAdapterInfo.
 */
namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    public class DirectoryAdapterInfo
    {
        public string Identifier { get; set; }
    }
}
