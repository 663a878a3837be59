/*
 * Converts parsed login options into a UserPasswordLogin, copying the user name and placing the
 * password text in a new SecureString.
 */
using System.Security;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shared.Extensions;
using UiPath.Studio.SourceControl.Shared.CLI.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.CLI
{
    public static class LoginArgumentsExtensions
    {
        public static IUserPasswordLogin LoginData(this ILoginArguments arguments)
        {
            var secureString = new SecureString();
            // PasswordStdin is not consulted here; only the Password property is copied.
            secureString.AppendString(arguments.Password);
            return new UserPasswordLogin
                   {
                       User = arguments.UserName,
                       Password = secureString
                   };
        }
    }
}
