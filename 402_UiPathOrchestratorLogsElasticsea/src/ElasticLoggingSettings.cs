/*
 * Turns Elasticsearch logging configuration into a settings object and builds the NEST client
 * connection settings from it. FromConfig reads keys from an ISettingsProvider, FromElasticTarget
 * copies values from an NLog Elasticsearch target, and both end in LoadCommonSettings for the
 * index, folder filter and result-window values. The URL-list constructor parses node addresses.
 * ElasticConnectionSettings later turns those nodes and flags into a connection pool, serializer
 * and request options. The class is also its own IOptions value, so one instance can be handed out
 * wherever IOptions<ElasticLoggingSettings> is requested.
 */
using System;
using System.Collections.Generic;
using Elasticsearch.Net;
using Nest;
using NLog.Targets.ElasticSearch;
using UiPath.Orchestrator.Configuration;
using System.Linq;
using Microsoft.Extensions.Options;
using Nest.JsonNetSerializer;

namespace UiPath.Orchestrator.Logs.Elasticsearch
{
    public class ElasticLoggingSettings: IOptions<ElasticLoggingSettings>
    {
        private ConnectionSettings _connectionSettings;
        public ElasticLoggingSettings()
        {
        }

        public ElasticLoggingSettings(string urls)
        {
            // A null list becomes an empty one, and empty pieces are dropped, so "a:9200,,b:9200"
            // gives two nodes. Each piece is prefixed by SanitizeUrl before it is turned into a
            // Uri; a value that is still malformed makes the Uri constructor throw.
            Nodes = (urls ?? String.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(SanitizeUrl)
                .Select(uri => new Uri(uri))
                .ToList();
        }

        /// <summary>
        /// Returning the instance itself lets it stand in for the IOptions wrapper with no separate
        /// container.
        /// </summary>
        ElasticLoggingSettings IOptions<ElasticLoggingSettings>.Value => this;

        public IList<Uri> Nodes { get; }
        public bool DisablePing { get; set; }
        public bool DisableProxyAutomaticDetection { get; set; }
        public bool EnableHttpCompression { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public Uri KibanaUrl { get; set; }
        public string ElasticIndex { get; set; }
        /// <summary>
        /// Only the parameterless constructor leaves Nodes null, so this is false exactly when
        /// FromConfig found no node list.
        /// </summary>
        public bool ReadFromElastic => Nodes != null;
        public bool KibanaConfigured => KibanaUrl != null;

        public bool TrustAllCertificates { get; set; }
        public bool EnableFolderIdFilter { get; set; }

        public int MaxResultWindow { get; set; }

        public ConnectionSettings ElasticConnectionSettings
        {
            get
            {
                // A value assigned through the setter takes precedence over building settings from
                // the properties below.
                if (_connectionSettings != null)
                {
                    return _connectionSettings;
                }

                // Exactly one node uses a single-node pool; any other count goes to a static pool
                // over the whole list.
                var connectionPool = Nodes.Count != 1
                    ? new StaticConnectionPool(Nodes)
                    : (global::Elasticsearch.Net.IConnectionPool)new SingleNodeConnectionPool(Nodes[0]);
                // Newtonsoft's default throws on reference loops; Ignore lets documents with
                // cyclic object graphs serialize.
                var settings = new ConnectionSettings(connectionPool, (builtin, connectionSettings) => new JsonNetSerializer(builtin, connectionSettings,
                    () => new Newtonsoft.Json.JsonSerializerSettings
                    {
                        ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
                    }
                ));

                if (TrustAllCertificates)
                {
                    settings.ServerCertificateValidationCallback((sender, certificate, chain, errors) => true);
                }

                // Basic authentication is added only when both username and password are
                // non-empty; if either is missing, requests carry no credentials.
                if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
                {
                    settings.BasicAuthentication(Username, Password);
                }

                return settings
                    .DisablePing(DisablePing)
                    .EnableHttpCompression(EnableHttpCompression)
                    .DisableAutomaticProxyDetection(DisableProxyAutomaticDetection);
            }
            set => _connectionSettings = value;
        }

        public static ElasticLoggingSettings FromElasticTarget(ElasticSearchTarget target, ISettingsProvider settingsProvider)
        {
            // Certificate trust is fixed to false on this path, whatever the target holds.
            var options = new ElasticLoggingSettings(target.Uri)
            {
                Username = target.Username, Password = target.Password, DisableProxyAutomaticDetection = target.DisableAutomaticProxyDetection,
                DisablePing = target.DisablePing, EnableHttpCompression = target.EnableHttpCompression, TrustAllCertificates = false
            };

            return LoadCommonSettings(settingsProvider, options);
        }

        public static ElasticLoggingSettings FromConfig(ISettingsProvider settingsProvider)
        {
            var uris = settingsProvider.Get("Logs.Elasticsearch.Nodes");
            // With no node list configured, the common settings are never loaded, so
            // MaxResultWindow stays 0 and EnableFolderIdFilter stays false.
            if (uris == null)
            {
                return new ElasticLoggingSettings();
            }

            var kibanaUri = SanitizeUrl(settingsProvider.Get("Logs.Kibana.Uri", string.Empty));
            var options = new ElasticLoggingSettings(uris)
            {
                KibanaUrl = string.IsNullOrWhiteSpace(kibanaUri) ? null : new Uri(kibanaUri),
                Username = settingsProvider.Get("Logs.Elasticsearch.Username"),
                Password = settingsProvider.Get("Logs.Elasticsearch.Password"),
                DisableProxyAutomaticDetection = settingsProvider.GetBool("Logs.Elasticsearch.DisableProxyAutomaticDetection", false),
                DisablePing = settingsProvider.GetBool("Logs.Elasticsearch.DisablePing", false),
                EnableHttpCompression = settingsProvider.GetBool("Logs.Elasticsearch.EnableHttpCompression", false),
                TrustAllCertificates = settingsProvider.GetBool("Logs.Elasticsearch.TrustAllCertificates", false)
            };

            return LoadCommonSettings(settingsProvider, options);
        }

        private static ElasticLoggingSettings LoadCommonSettings(ISettingsProvider settingsProvider, ElasticLoggingSettings options)
        {
            options.ElasticIndex = settingsProvider.Get("Logs.Elasticsearch.SharedIndex");
            // The defaults apply when the key is absent: the folder filter is on and the window is
            // 10000.
            options.EnableFolderIdFilter = settingsProvider.GetBool("Logs.Elasticsearch.EnableFolderIdFilter", true);
            options.MaxResultWindow = settingsProvider.GetInt("Logs.Elasticsearch.MaxResultWindow", 10000);
            return options;
        }

        private static string SanitizeUrl(string url)
        {
            if (String.IsNullOrEmpty(url) || url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }

            url = "http://" + url;
            return url;
        }
    }
}
