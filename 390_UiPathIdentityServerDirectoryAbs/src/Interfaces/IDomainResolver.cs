namespace UiPath.IdentityServer.Directory.Abstractions.Interfaces
{
    public interface IDomainResolver
    {
        /// <summary>
        /// Maps a domain name to its short (NetBIOS) name; null when it can't.
        /// </summary>
        string Resolve(string name);
    }
}
