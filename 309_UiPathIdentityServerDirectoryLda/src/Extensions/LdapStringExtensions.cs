using System.Text;

namespace UiPath.IdentityServer.Directory.Extensions
{
    public static class LdapStringExtensions
    {
        /// <summary>
        /// Escapes the LDAP filter metacharacters (RFC 4515) as a backslash and two hex digits, so
        /// a value can't add clauses or wildcards: "a*(b" becomes "a\2a\28b".
        /// </summary>
        public static string EscapeLdapSearchFilter(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value ?? string.Empty;
            }

            var builder = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\': builder.Append(@"\5c"); break;
                    case '*': builder.Append(@"\2a"); break;
                    case '(': builder.Append(@"\28"); break;
                    case ')': builder.Append(@"\29"); break;
                    case '\0': builder.Append(@"\00"); break;
                    default: builder.Append(c); break;
                }
            }

            return builder.ToString();
        }
    }
}
