using Azure.Storage.Blobs;
using System;
using System.Linq;
using UiPath.Storage.Client;

namespace UiPath.Storage.Azure
{
    /// <summary>
    /// Options for the Azure storage client, parsed from a connection string.
    /// </summary>
    /// <example>
    /// DefaultEndpointsProtocol=http[s];AccountName=ACCOUNT_NAME;AccountKey=ACCOUNT_KEY;EndpointSuffix=core.windows.net
    /// </example>
    public class AzureStorageClientOptions
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureStorageClientOptions" /> class.
        /// </summary>
        public AzureStorageClientOptions()
        {
        }
        public const string AccountNameOptionName = "AccountName";
        public const string AccountKeyOptionName = "AccountKey";
        public const string UseManagedIdentityOptionName = "UseManagedIdentity";
        public const string UseWorkloadIdentityOptionName = "UseWorkloadIdentity";
        public const string ClientIdOptionName = "ClientId";
        public const string DefaultEndpointsProtocolOptionName = "DefaultEndpointsProtocol";
        public const string EndpointSuffixOptionName = "EndpointSuffix";
        public const string BlobSecondaryEndpointName = "BlobSecondaryEndpoint";
        public const string UseSecondaryOptionName = "UseSecondary";

        public const string RetryDelayOptionName = "Retry.Delay";
        public const string RetryMaxRetriesOptionName = "Retry.MaxRetries";
        public const string RetryMaxDelayOptionName = "Retry.MaxDelay";
        public const string RetryNetworkTimeoutOptionName = "Retry.NetworkTimeout";
        public const string ServiceVersionOptionName = "ServiceVersion";
        public const string IsHnsEnabledOptionName = "IsHnsEnabled";

        /// <summary>
        /// Gets or sets the storage account name.
        /// </summary>
        /// <value>The account name.</value>
        public string AccountName { get; set; }

        /// <summary>
        /// Gets or sets the storage account key.
        /// </summary>
        /// <value>The account key.</value>
        public string AccountKey { get; set; }

        public string ClientId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a managed identity is used.
        /// </summary>
        public bool UseManagedIdentity { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a workload identity is used.
        /// </summary>
        public bool UseWorkloadIdentity { get; set; }

        /// <summary>
        /// Gets or sets the default endpoints protocol.
        /// </summary>
        /// <value>The default endpoints protocol.</value>
        public string DefaultEndpointsProtocol { get; set; }

        /// <summary>
        /// Gets or sets the endpoint suffix.
        /// </summary>
        /// <value>The endpoint suffix.</value>
        public string EndpointSuffix { get; set; }

        /// <summary>
        /// Gets or sets the blob secondary endpoint.
        /// </summary>
        /// <value>The blob secondary endpoint.</value>
        public string BlobSecondaryEndpoint { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use azure secondary endpoint.
        /// </summary>
        /// <value>Use secondary endpoint.</value>
        public bool UseSecondary { get; set; }

        /// <summary>
        /// Gets or sets the delay(first call) in milliseconds.
        /// </summary>
        /// <value>The endpoint retry delay.</value>
        public int? RetryDelay { get; set; }

        /// <summary>
        /// Gets or sets the maximum retries.
        /// </summary>
        /// <value>The maximum retry.</value>
        public int? RetryMaxRetries { get; set; }

        /// <summary>
        /// Gets or sets the maximum delay in milliseconds.
        /// </summary>
        /// <value>The maximum delay in milliseconds.</value>
        public int? RetryMaxDelay { get; set; }

        /// <summary>
        /// Gets or sets the maximum time in milliseconds that the network can be unavailable before the operation is timed out.
        /// </summary>
        /// <value>The maximum time in milliseconds that the network can be unavailable before the operation is
        /// timed out.</value>
        public int? RetryNetworkTimeout { get; set; }

        /// <summary>
        /// Gets or sets the type of service version.
        /// </summary>
        /// <value>The type of service version.</value>
        public BlobClientOptions.ServiceVersion? ServiceVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the directory feature is enabled in a storage account.
        /// </summary>
        /// <value><c>true</c> if Hierarchical Namespace is enabled in a storage account.; otherwise, <c>false</c>.</value>
        public bool IsHnsEnabled { get; set; }

        /// <summary>
        /// Gets the URI.
        /// </summary>
        public Uri Uri => new Uri(DefaultEndpointsProtocol + "://" + AccountName + ".blob." + EndpointSuffix);

        /// <summary>
        /// Gets the secondary endpoint URI.
        /// </summary>
        public Uri SecondaryUri
        {
            get
            {
                if (string.IsNullOrEmpty(BlobSecondaryEndpoint))
                {
                    if (UseSecondary)
                    {
                        return new Uri(DefaultEndpointsProtocol + "://" + AccountName + "-secondary.blob." + EndpointSuffix);
                    }
                    return null;
                }

                // An explicit BlobSecondaryEndpoint always wins, even when UseSecondary is false.
                return new Uri(BlobSecondaryEndpoint);
            }
        }

        /// <summary>
        /// Keys that exist only for this client; GetConnectionStringWithoutCustomOptions removes
        /// them from the string it returns.
        /// </summary>
        private static readonly string[] CustomOptions = new[]
            {
                UseSecondaryOptionName, RetryDelayOptionName, RetryMaxRetriesOptionName, RetryMaxDelayOptionName,
                RetryNetworkTimeoutOptionName, ServiceVersionOptionName, IsHnsEnabledOptionName, UseWorkloadIdentityOptionName, UseManagedIdentityOptionName
            };

        /// <summary>
        /// Builds options from a "key=value;key=value" string. AccountName is required, and so is
        /// AccountKey unless an identity option is true.
        /// </summary>
        public static AzureStorageClientOptions Parse(string connectionString)
        {
            var connParser = new ConnectionStringParser(connectionString, ';', '=');
            var options = new AzureStorageClientOptions()
            {
                AccountName = connParser.GetValue(AccountNameOptionName, true),
                DefaultEndpointsProtocol = connParser.GetValue<string>(DefaultEndpointsProtocolOptionName, false) ?? "https",
                EndpointSuffix = connParser.GetValue<string>(EndpointSuffixOptionName, false)
            };

            // Accepts a suffix written as "blob.core.windows.net" and turns it into
            // "core.windows.net", so Uri does not produce "acct.blob.blob.core.windows.net".
            if (options.EndpointSuffix != null && options.EndpointSuffix.StartsWith("blob."))
            {
                options.EndpointSuffix = options.EndpointSuffix.Substring(5);
            }

            // Managed identity takes precedence over workload identity, and either one skips the
            // account key, so only one credential mode is ever set.
            if (connParser.GetValue<bool>(UseManagedIdentityOptionName, false))
            {
                options.UseManagedIdentity = true;
                // ClientId is read only in managed identity mode and is ignored otherwise.
                options.ClientId = connParser.GetValue<string>(ClientIdOptionName, false);
            }
            else if (connParser.GetValue<bool>(UseWorkloadIdentityOptionName, false))
            {
                options.UseWorkloadIdentity = true;
            }
            else
            {
                options.AccountKey = connParser.GetValue(AccountKeyOptionName, true);
            }
            options.BlobSecondaryEndpoint = connParser.GetValue<string>(BlobSecondaryEndpointName, false);
            options.UseSecondary = connParser.GetValue<bool>(UseSecondaryOptionName, false);
            options.RetryDelay = connParser.GetValue<int?>(RetryDelayOptionName, false);
            options.RetryMaxRetries = connParser.GetValue<int?>(RetryMaxRetriesOptionName, false);
            options.RetryMaxDelay = connParser.GetValue<int?>(RetryMaxDelayOptionName, false);
            options.RetryNetworkTimeout = connParser.GetValue<int?>(RetryNetworkTimeoutOptionName, false);

            var serviceVersion = connParser.GetValue(ServiceVersionOptionName, false);
            if (serviceVersion != null && !string.IsNullOrWhiteSpace(serviceVersion))
            {
                // Accepts forms such as "2020-02-10" or "v2020-02-10" and turns them into the enum
                // name "V2020_02_10"; the parse ignores case.
                serviceVersion = serviceVersion.Trim().Replace("-", "_");
                serviceVersion = Char.ToUpper(serviceVersion[0]) == 'V' ? serviceVersion : "V" + serviceVersion;

                if (Enum.TryParse(serviceVersion, true, out BlobClientOptions.ServiceVersion v))
                {
                    options.ServiceVersion = v;
                }
                else
                {
                    // An unknown version fails the whole parse, and the message lists every name
                    // the enum allows.
                    throw new ArgumentException("Parse error: Invalid service version, allowed values: " + string.Join(",", Enum.GetNames(typeof(BlobClientOptions.ServiceVersion))));
                }
            }
            options.IsHnsEnabled = connParser.GetValue<bool>(IsHnsEnabledOptionName, false);

            return options;
        }

        /// <summary>
        /// Splits on ';' without parsing, so a key only matches when it is written exactly as in
        /// CustomOptions, is case-sensitive and is followed directly by '='. Other entries keep
        /// their order and spelling.
        /// </summary>
        public static string GetConnectionStringWithoutCustomOptions(string connectionString)
        {
            var options = connectionString.Split(';')
                .Where(x => !CustomOptions.Any(s => x.StartsWith(s + "=")));

            return string.Join(";", options);
        }
    }
}
