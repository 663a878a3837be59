namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    /// <summary>
    /// An entity's account name within its domain.
    /// </summary>
    public class DirectoryName
    {
        public string Domain { get; set; }

        public string Value { get; set; }
    }
}
