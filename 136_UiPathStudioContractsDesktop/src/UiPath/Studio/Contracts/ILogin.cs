namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Credentials given for a remote repository; each kind (user and password, SSH key file, ...)
    /// adds its own members.
    /// </summary>
    public interface ILogin
    {
    }

    /// <summary>
    /// A dialog result or view model that carries the login the user entered.
    /// </summary>
    public interface IHasLogin
    {
        ILogin Login { get; }
    }
}
