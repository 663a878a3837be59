/*
 * Pair of strings: a language code and its display name.
 */
namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
public class Language
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
