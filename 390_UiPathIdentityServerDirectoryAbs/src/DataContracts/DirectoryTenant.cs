namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    /// <summary>
    /// The directory's tenant, for adapters whose directory has one.
    /// </summary>
    public class DirectoryTenant
    {
        public string Identifier { get; set; }

        public string Name { get; set; }
    }
}
