namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 
    /// </summary>
    public partial class SmtpClientConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the SmtpClientConfiguration class.
        /// </summary>
        public SmtpClientConfiguration()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the SmtpClientConfiguration class.
        /// </summary>
        public SmtpClientConfiguration(string host = default(string), int? port = default(int?), string userName = default(string), string password = default(string), string domain = default(string), bool? enableSsl = default(bool?), bool? useDefaultCredentials = default(bool?), string fromAddress = default(string), string fromDisplayName = default(string))
        {
            // Every field is optional; any left null is sent as JSON null unless serializer
            // settings drop nulls.
            Host = host;
            // Port is nullable and not range-checked here, so 0 or a negative number is stored and
            // sent as given.
            Port = port;
            UserName = userName;
            // The password is kept as a plain string in this object and its JSON.
            Password = password;
            Domain = domain;
            // EnableSsl and UseDefaultCredentials are nullable, so null, unlike false, carries no
            // choice at all.
            EnableSsl = enableSsl;
            UseDefaultCredentials = useDefaultCredentials;
            FromAddress = fromAddress;
            FromDisplayName = fromDisplayName;
            // Called after all nine assignments so a partial hook sees the full configuration.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "host")]
        public string Host { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "port")]
        public int? Port { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "userName")]
        public string UserName { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "domain")]
        public string Domain { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "enableSsl")]
        public bool? EnableSsl { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "useDefaultCredentials")]
        public bool? UseDefaultCredentials { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "fromAddress")]
        public string FromAddress { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "fromDisplayName")]
        public string FromDisplayName { get; set; }

    }
}
