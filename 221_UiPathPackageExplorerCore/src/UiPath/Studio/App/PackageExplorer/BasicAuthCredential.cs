using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.PackageExplorer
{
    /// <summary>
    /// A feed's user name and password. Two credentials are equal when all their values are.
    /// </summary>
    public sealed class BasicAuthCredential : ICredential, IEquatable<BasicAuthCredential>
    {
        public BasicAuthCredential(string userName, string password, bool isPasswordClearText)
        {
            UserName = userName;
            Password = password;
            IsPasswordClearText = isPasswordClearText;
        }

        public string UserName { get; }

        public string Password { get; }

        /// <summary>
        /// Whether the settings keep the password as plain text rather than encrypted.
        /// </summary>
        public bool IsPasswordClearText { get; }

        public bool Equals(BasicAuthCredential other) =>
            other is not null && UserName == other.UserName && Password == other.Password &&
            IsPasswordClearText == other.IsPasswordClearText;

        public override bool Equals(object obj) => Equals(obj as BasicAuthCredential);

        public override int GetHashCode() => (UserName ?? string.Empty).GetHashCode() ^ (Password ?? string.Empty).GetHashCode();
    }
}
