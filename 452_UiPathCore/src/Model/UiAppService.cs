/*
 * Maps an app service name, stored in column AppServiceName, to a configuration key string.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Core.Model
{
    public class UiAppService
    {
        [Column("AppServiceName")]
        public string Name { get; set; }

        public string UrlConfigurationKey { get; set; }
    }
}
