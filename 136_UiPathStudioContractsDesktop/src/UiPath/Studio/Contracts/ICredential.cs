namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A credential for a source, such as a package feed.
    /// </summary>
    public interface ICredential
    {
    }
}
