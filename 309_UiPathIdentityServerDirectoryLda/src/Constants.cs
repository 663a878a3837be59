/*
 * Collects the string and number constants for the Active Directory LDAP adapter: its identifier,
 * attribute names, a user filter clause, a SID prefix and the default ports. It also has one array
 * that gathers the attribute names.
 */
namespace UiPath.IdentityServer.Directory.LdapAD
{
    public static class Constants
    {
        public const string AdapterId = "ldapad";

        public const string ObjectSid = "objectSid";
        public const string ObjectClass = "objectClass";
        public const string AccountName = "sAMAccountName";

        public const string Name = "name";
        public const string FirstName = "givenName";
        public const string LastName = "sn";
        public const string EmailAddress = "mail";
        public const string Company = "company";
        public const string Department = "department";
        public const string City = "l";
        public const string JobTitle = "title";

        public const string GroupClass = "group";
        public const string GroupType = "groupType";

        public const string BuiltInSids = "S-1-5-32-";

        /// <summary>
        /// An extensible-match LDAP filter clause on userAccountControl. It has no surrounding
        /// parentheses.
        /// </summary>
        public const string UserDisabled = "userAccountControl:1.2.840.113556.1.4.803:=2";

        /// <summary>
        /// These are the standard ports for LDAP over SSL and for plain LDAP.
        /// </summary>
        public const int DefaultSslPort = 636;
        public const int DefaultPort = 389;

        /// <summary>
        /// Holds eleven of the attribute names above. GroupType and GroupClass are not included.
        /// </summary>
        public static readonly string[] AttributeList = new string[]
        {
            ObjectSid, ObjectClass, AccountName,
            Name, FirstName, LastName, EmailAddress,
            City, JobTitle,
            Department, Company,
        };
    }
}
