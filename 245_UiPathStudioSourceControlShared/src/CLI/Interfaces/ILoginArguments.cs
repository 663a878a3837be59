/*
 * Declares the optional -u, -p and -s command-line options for a user name, a password, and a flag
 * to read the password from standard input.
 */
namespace UiPath.Studio.SourceControl.Shared.CLI.Interfaces
{
    public interface ILoginArguments
    {
        [global::CommandLine.Option('p', "password", Required = false, HelpText = "Authentication password")]
        string Password { get; set; }
        [global::CommandLine.Option('s', "password-stdin", Required = false, HelpText = "Read authentication password from STDIN")]
        bool PasswordStdin { get; set; }
        [global::CommandLine.Option('u', "user", Required = false, HelpText = "Authentication user")]
        string UserName { get; set; }
    }
}
