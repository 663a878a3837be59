using System;

namespace UiPath.Models
{
    /// <summary>
    /// A user as domain and name; two identities are equal when both parts match ignoring case.
    /// </summary>
    public sealed class UserIdentity : IEquatable<UserIdentity>
    {
        public UserIdentity(string domain, string userName)
        {
            Domain = domain;
            UserName = userName;
        }

        public string Domain { get; }
        public string UserName { get; }

        /// <summary>
        /// The user this process runs as.
        /// </summary>
        public static UserIdentity Current => new UserIdentity(Environment.UserDomainName, Environment.UserName);

        public bool Equals(UserIdentity other) =>
            other is not null &&
            string.Equals(Domain, other.Domain, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(UserName, other.UserName, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as UserIdentity);

        public override int GetHashCode() =>
            StringComparer.OrdinalIgnoreCase.GetHashCode(Domain ?? "") ^ StringComparer.OrdinalIgnoreCase.GetHashCode(UserName ?? "");

        public static bool operator ==(UserIdentity left, UserIdentity right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(UserIdentity left, UserIdentity right) => !(left == right);

        public override string ToString() => string.IsNullOrEmpty(Domain) ? UserName : $"{Domain}\\{UserName}";
    }
}
