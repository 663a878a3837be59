namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// HasTokenMode has three states: null means no preference, false means username and password,
    /// true means username and token.
    /// </summary>
    public interface IBasicAuthenticationOptions
    {
        //
        // Summary:
        //     Gets or sets an optional information entry which the source code provider description
        //     can declare - and if declared, indicates whether the credentials should be interpreted
        //     as a username and a password, or username and a token. The dialog UI will adapt
        //     to the provided value. If no value was provided, null is returned and the UI should
        //     behave without the detail which depends on this value.
        //
        // Returns:
        //     Null if no preference over Username/Password or Username/Token mode. False if
        //     username and password should be used. True if username and token should be used.
        bool? HasTokenMode { get; set; }
    }
}
