namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// A named message template and its text.
    /// </summary>
    public class MessageTemplateDto
    {
        /// <summary>
        /// Identifier
        /// </summary>
        /// <example>1</example>
        public long Id { get; set; }

        /// <summary>
        /// Message template name
        /// </summary>
        /// <example>OrganizationAccount.SignIn</example>
        public string Name { get; set; }

        /// <summary>
        /// Message template value 
        /// </summary>
        /// <example>Message template for sign in</example>
        public string Value { get; set; }
    }
}
