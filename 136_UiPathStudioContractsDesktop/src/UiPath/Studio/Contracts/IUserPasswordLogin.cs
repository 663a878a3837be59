using System.Security;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A login made of a user name and a password (or token).
    /// </summary>
    public interface IUserPasswordLogin : ILogin
    {
        string User { get; }

        SecureString Password { get; }
    }

    public class UserPasswordLogin : IUserPasswordLogin
    {
        public string User { get; set; }

        public SecureString Password { get; set; }
    }
}
