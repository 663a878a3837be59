namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// The blocking side of the HTTP client the API accessors are built over; they send every
    /// request through <see cref="IAsynchronousClient"/>.
    /// </summary>
    public interface ISynchronousClient
    {
    }
}
