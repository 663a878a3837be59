/*
 * Holds the Active Directory attribute names read from search results, two literal values compared
 * against them, and the list of attributes to request in a search.
 */
namespace UiPath.Orchestrator.Core.ActiveDirectory
{
    public static class ActiveDirectoryConstants
    {
        public const string ObjectSid = "objectSid";

        public const string ObjectClass = "objectClass";

        public const string AccountName = "sAMAccountName";

        public const string Name = "name";

        public const string FirstName = "givenName";

        public const string LastName = "sn";

        public const string EmailAddress = "mail";

        public const string GroupClass = "group";

        public const string GroupType = "groupType";

        /// <summary>
        /// SID string prefix; a GroupPrincipal whose SID starts with it is rejected by IsAllowed.
        /// </summary>
        public const string BuiltInSids = "S-1-5-32-";

        /// <summary>
        /// Contains only attribute names; GroupClass and BuiltInSids are values, so they are left
        /// out.
        /// </summary>
        public static readonly string[] PropertyNames = new[] { ObjectSid, ObjectClass, AccountName, Name, FirstName, LastName, EmailAddress, GroupType };
    }
}
