using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// A language entity
    /// </summary>
    public class LanguageDto
    {
        /// <summary>
        /// The language identifier code used to identify the language
        /// </summary>
        /// <example>en-US</example>
        public string Code { get; set; }

        /// <summary>
        /// The language name
        /// </summary>
        /// <example>English (US)</example>
        public string Name { get; set; }
    }
}
