namespace UiPath.Oidc;

public enum UserInfoState
{
    /// <summary>No sign-in is possible: the robot's server offers none.</summary>
    Unavailable,
    NotConnected,
    Connected,
    Expired,
}

/// <summary>The signed-in user as the user's clients see it.</summary>
public class UserInfoWrapper
{
    public UserInfoWrapper(UserInfoState state, UserInfo? userInfo = null)
    {
        State = state;
        UserInfo = userInfo;
    }

    public UserInfoState State { get; }
    public UserInfo? UserInfo { get; }

    public static UserInfoWrapper Unavailable() => new UserInfoWrapper(UserInfoState.Unavailable);

    public static UserInfoWrapper FromSessionInfo(UserSession session) => new UserInfoWrapper(
        session.State == SessionState.LoggedIn ? UserInfoState.Connected
        : session.State == SessionState.Expired ? UserInfoState.Expired
        : UserInfoState.NotConnected,
        session.User);
}
