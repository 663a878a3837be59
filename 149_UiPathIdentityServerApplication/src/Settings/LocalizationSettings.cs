/*
 * Holds the enabled languages as one comma-separated list of culture codes.
 */
namespace UiPath.IdentityServer.Application.Settings
{
    public class LocalizationSettings
    {
        public string EnabledLanguages { get; set; } = "en,ja,de,es,es-MX,fr,ko,pt,pt-BR,ru,tr,zh-CN";
    }
}
