namespace UiPath.TestManagementHub.Qtest.Api;

/// <summary>
/// One connection to the service: its address, the user and the protected password, and the
/// tokens stored from an earlier sign-in.
/// </summary>
public class QtestConfiguration
{
    public string ServerUrl { get; set; }

    public string Username { get; set; }

    public string EncryptedPassword { get; set; }

    /// <summary>
    /// The unprotected password, set by the auth handler on first use.
    /// </summary>
    public Task<string> PasswordTask { get; set; }

    public string AccessToken { get; set; }

    public string RefreshToken { get; set; }
}
