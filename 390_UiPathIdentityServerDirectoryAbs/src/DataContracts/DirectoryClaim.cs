namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    /// <summary>
    /// A claim that the directory's sign-in gave for an entity.
    /// </summary>
    public class DirectoryClaim
    {
        public string Type { get; set; }

        public string Value { get; set; }
    }
}
