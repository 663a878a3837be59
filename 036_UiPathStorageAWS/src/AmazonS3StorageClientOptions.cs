/*
 * Holds the settings for the S3 storage client and builds them from a connection string, reading
 * each key, then checking that an endpoint is given and that any signature version is one the
 * client accepts.
 */
using System;
using UiPath.Storage.Client;

namespace UiPath.Storage.AWS
{
    public class AmazonS3StorageClientOptions
    {
        /// <summary>
        /// The only SignatureVersion values Parse accepts; an empty value is also allowed and keeps
        /// the SDK default.
        /// </summary>
        public static class AwsSignatureVersion
        {
            public const string V2 = "2";
            public const string V4 = "4";
        }

        public string ServiceUrl { get; set; }
        /// <summary>
        /// Read by the client only when ServiceUrl is also set; links are then signed against this
        /// URL.
        /// </summary>
        public string ExternalServiceUrl { get; set; }
        public string AutoconfigureCorsUrl { get; set; }
        public bool BlockPublicAccess { get; set; }
        public string EndpointRegion { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public string AccessKey { get; set; }
        public string SecretKey { get; set; }
        public bool UseHttp { get; set; }
        public bool ExternalUseHttp { get; set; }
        public bool ForcePathStyle { get; set; }
        public string SignatureVersion { get; set; }
        public string SignatureMethod { get; set; }

        public static AmazonS3StorageClientOptions Parse(string connectionString)
        {
            var extractor = new ConnectionStringParser(connectionString);

            var useDefaultCredentials = extractor.GetValue<bool>("UseDefaultCredentials", false);

            var options = new AmazonS3StorageClientOptions
            {
                UseDefaultCredentials = useDefaultCredentials,
                AccessKey = extractor.GetValue("AccessKey", !useDefaultCredentials),
                SecretKey = extractor.GetValue("SecretKey", !useDefaultCredentials),
                EndpointRegion = extractor.GetValue("EndpointRegion", false),
                ServiceUrl = extractor.GetValue("ServiceUrl", false),
                ExternalServiceUrl = extractor.GetValue("ExternalServiceUrl", false),
                UseHttp = extractor.GetValue<bool>("UseHttp", false),
                ExternalUseHttp = extractor.GetValue<bool>("ExternalUseHttp", false),
                AutoconfigureCorsUrl = extractor.GetValue("AutoconfigureCorsUrl", false),
                BlockPublicAccess = extractor.GetValue<bool>("BlockPublicAccess", false),
                ForcePathStyle = extractor.GetValue<bool>("ForcePathStyle", false),
                SignatureVersion = extractor.GetValue("SignatureVersion", false),
                SignatureMethod = extractor.GetValue("SignatureMethod", false)
            };

            // At least one endpoint form is required; when both are present the client uses
            // ServiceUrl and ignores the region.
            if (string.IsNullOrEmpty(options.ServiceUrl) && string.IsNullOrEmpty(options.EndpointRegion))
            {
                throw new ArgumentException("Parse error: One of 'ServiceUrl' or 'EndpointRegion' must be specified");
            }

            // SignatureVersion is checked here, while SignatureMethod is only checked when the
            // client is constructed.
            if (!string.IsNullOrEmpty(options.SignatureVersion) &&
                options.SignatureVersion != AwsSignatureVersion.V2 &&
                options.SignatureVersion != AwsSignatureVersion.V4)
            {
                throw new ArgumentException("Parse error: The value of 'SignatureVersion' must be either 2 or 4");
            }

            return options;
        }

        public AmazonS3StorageClientOptions() { }
    }
}
