namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    /// <summary>
    /// An entity's identifier (a SID for the directory) within its domain.
    /// </summary>
    public class DirectoryIdentifier
    {
        public string Domain { get; set; }

        public string Value { get; set; }
    }
}
