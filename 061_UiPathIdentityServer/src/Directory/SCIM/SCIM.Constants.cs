/*
 * Shared SCIM literals: schema URNs, attribute and filter names, and the lowercase PATCH op names.
 */
namespace UiPath.IdentityServer.Directory.SCIM
{
    public class SCIMConstants
    {

        public const string Scim = "scim";
        public const string User = nameof(User);
        /// <summary>
        /// Concatenates to the same core User schema URN that SCIMUserDTO sets.
        /// </summary>
        public const string UserSchema = "urn:ietf:params:scim:schemas:core:2.0:" + User;
        public const string ListResponseSchema = "urn:ietf:params:scim:api:messages:2.0:ListResponse";
        public const string Email = "email";
        public const string Identifier = "Identifier";
        public const string DisplayName = "displayname";
        public const string Members = "members";
        public const string Add = "add";
        public const string Remove = "remove";

        /// <summary>
        /// A verbatim string, so this is a single backslash.
        /// </summary>
        public const string MembershipDelimiter = @"\";
    }
}
