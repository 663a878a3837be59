using System;
using System.Collections.Generic;
using System.Linq;
using Elasticsearch.Net;
using Microsoft.Extensions.Configuration;
using Nest;
using NLog.Targets.ElasticSearch;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Logs.Elasticsearch;
using Xunit;

namespace Enterprise.Tests.P402;

public class ElasticLoggingSettingsTests
{
    private static ISettingsProvider Settings(Dictionary<string, string> values) => new ConfigurationSettingsProvider(new ConfigurationBuilder()
        .AddInMemoryCollection(values.ToDictionary(pair => "appSettings:" + pair.Key, pair => pair.Value))
        .Build());

    [Fact]
    public void FromConfig_ReadsTheNodesAndKibanaAddress_AddingHttpWhereNoSchemeIsGiven()
    {
        var settings = ElasticLoggingSettings.FromConfig(Settings(new()
        {
            ["Logs.Elasticsearch.Nodes"] = "es1:9200,,https://es2:9200",
            ["Logs.Kibana.Uri"] = "kibana:5601",
            ["Logs.Elasticsearch.Username"] = "reader",
            ["Logs.Elasticsearch.Password"] = "pw",
            ["Logs.Elasticsearch.DisablePing"] = "true",
            ["Logs.Elasticsearch.SharedIndex"] = "robotlogs",
            ["Logs.Elasticsearch.MaxResultWindow"] = "500",
        }));

        Assert.Equal(new[] { new Uri("http://es1:9200"), new Uri("https://es2:9200") }, settings.Nodes);
        Assert.Equal(new Uri("http://kibana:5601"), settings.KibanaUrl);
        Assert.True(settings.ReadFromElastic && settings.KibanaConfigured && settings.DisablePing && settings.EnableFolderIdFilter);
        Assert.False(settings.TrustAllCertificates || settings.EnableHttpCompression);
        Assert.Equal(("reader", "pw", "robotlogs", 500), (settings.Username, settings.Password, settings.ElasticIndex, settings.MaxResultWindow));
    }

    [Fact]
    public void FromConfig_WithoutNodes_DoesNotReadFromTheSearchServer()
    {
        var settings = ElasticLoggingSettings.FromConfig(Settings(new() { ["Logs.Kibana.Uri"] = "kibana:5601" }));

        Assert.False(settings.ReadFromElastic);
        Assert.False(settings.KibanaConfigured);
    }

    [Fact]
    public void FromElasticTarget_TakesTheTargetsConnection_AndTheCommonSettings()
    {
        var target = new ElasticSearchTarget { Uri = "es1:9200", Username = "writer", Password = "pw", EnableHttpCompression = true, DisableAutomaticProxyDetection = true };

        var settings = ElasticLoggingSettings.FromElasticTarget(target, Settings(new() { ["Logs.Elasticsearch.EnableFolderIdFilter"] = "false" }));

        Assert.Equal(new Uri("http://es1:9200"), settings.Nodes.Single());
        Assert.Equal(("writer", "pw"), (settings.Username, settings.Password));
        Assert.True(settings.EnableHttpCompression && settings.DisableProxyAutomaticDetection);
        Assert.False(settings.EnableFolderIdFilter);
        Assert.Equal(10000, settings.MaxResultWindow);
        Assert.Null(settings.KibanaUrl);
    }

    [Fact]
    public void ConnectionSettings_PoolOneNodeOrMany_WithCredentialsWhenBothAreGiven()
    {
        IConnectionSettingsValues single = new ElasticLoggingSettings("es1:9200") { Username = "reader", Password = "pw", EnableHttpCompression = true }.ElasticConnectionSettings;
        IConnectionSettingsValues many = new ElasticLoggingSettings("es1:9200,es2:9200") { Username = "reader", DisablePing = true }.ElasticConnectionSettings;

        Assert.IsType<SingleNodeConnectionPool>(single.ConnectionPool);
        Assert.Equal("reader", single.BasicAuthenticationCredentials.Username);
        Assert.True(single.EnableHttpCompression);
        Assert.IsType<StaticConnectionPool>(many.ConnectionPool);
        Assert.Equal(2, many.ConnectionPool.Nodes.Count);
        Assert.Null(many.BasicAuthenticationCredentials);
        Assert.True(many.DisablePings);
    }

    [Fact]
    public void ConnectionSettings_WriteSelfReferencingDocuments()
    {
        IConnectionSettingsValues values = new ElasticLoggingSettings("es1:9200").ElasticConnectionSettings;
        var document = new Node { Name = "root" };
        document.Self = document;

        Assert.Equal("{\"Name\":\"root\"}", values.SourceSerializer.SerializeToString(document));
    }

    public class Node
    {
        public string Name { get; set; }

        public Node Self { get; set; }
    }
}
