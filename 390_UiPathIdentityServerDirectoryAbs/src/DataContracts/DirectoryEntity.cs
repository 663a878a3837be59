namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    /// <summary>
    /// A user or group as a directory adapter resolves it.
    /// </summary>
    public abstract class DirectoryEntity
    {
        public abstract string ObjectType { get; }

        public string Source { get; set; }

        public string Identifier { get; set; }

        public string Domain { get; set; }

        public string AccountName { get; set; }

        public string DistinguishedName { get; set; }

        public string Name { get; set; }

        public abstract string DisplayName { get; set; }
    }
}
