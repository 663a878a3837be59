namespace UiPath.Oidc;

/// <summary>
/// The signed-in user as the identity server's profile gives it.
/// </summary>
public sealed class UserInfo
{
    public string? Id { get; set; }

    public string? EmailAddress { get; set; }

    public string? FirstName { get; set; }

    public string? LastName { get; set; }
}

public enum SessionState
{
    LoggedOut,
    LoggedIn,
    Expired,
}

/// <summary>
/// The sign-in session's state and, while signed in, its user.
/// </summary>
public sealed class UserSession
{
    public UserSession(SessionState state, UserInfo? user = null)
    {
        State = state;
        User = user;
    }

    public SessionState State { get; }

    public UserInfo? User { get; }
}
