using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using UiPath.ResourceBuilder;
using UiPath.ResourceBuilder.Config;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Models;
using UiPath.Solutions.Core.Abstractions;

namespace Enterprise.Tests.P066;

/// <summary>
/// The program side that loads the resource builder: in-memory solution storage, an access
/// provider naming the services' addresses, a cache, secrets, and the services' answers served by
/// a routing table (an unrouted call answers 404).
/// </summary>
public sealed class ResourceBuilderHost : IDisposable
{
    static ResourceBuilderHost()
    {
        AppJsonSerializerOptions.Default = new JsonSerializerOptions(JsonSerializerDefaults.Web);
    }

    public ResourceBuilderHost(bool connected = false, bool multiFile = false)
    {
        if (connected)
        {
            Urls["automationsolutions"] = "http://solutions.test";
            Urls["resourcecatalog"] = "http://catalog.test";
            Urls["orchestrator"] = "http://orchestrator.test";
        }

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton(this);
        services.AddSingleton<IHttpClientFactory>(new RoutingClientFactory(this));
        if (multiFile)
        {
            services.AddScoped<UiPath.ResourceBuilder.Helpers.ISolutionDefinitionFactory, UiPath.ResourceBuilder.Helpers.MultiFileSolutionDefinitionFactory>();
        }

        services.AddResourceBuilder(builder => builder
            .AddFileStorageProviderFactory<MemoryStorageFactory>()
            .AddAccessProvider<HostAccessProvider>()
            .AddCacheProvider<MemoryCacheProvider>()
            .AddSecretsProvider<MemorySecretsProvider>());
        Provider = services.BuildServiceProvider(new ServiceProviderOptions { ValidateScopes = true });
        Scope = Provider.CreateScope();
    }

    public Dictionary<string, string> Urls { get; } = new(StringComparer.OrdinalIgnoreCase);
    public Guid TenantKey { get; } = Guid.NewGuid();
    public Guid AccountKey { get; } = Guid.NewGuid();
    public ConcurrentDictionary<string, MemoryStorage> Storages { get; } = new();
    public ConcurrentDictionary<string, string> Secrets { get; } = new();
    public List<(string Method, string Url, string Body)> Requests { get; } = [];
    public List<(string Method, string Pattern, Func<HttpRequestMessage, HttpResponseMessage> Answer)> Routes { get; } = [];

    public ServiceProvider Provider { get; }
    public IServiceScope Scope { get; }
    public IServiceProvider Services => Scope.ServiceProvider;

    public IResourceBuilder ResourceBuilder => Services.GetRequiredService<IResourceBuilder>();

    public Task<ISolutionBuilder> OpenAsync(Guid solutionKey, bool readOnly = false)
        => Services.GetRequiredService<ISolutionBuilderFactory>().CreateAsync(solutionKey.ToString(), readOnly);

    /// <summary>
    /// The solutions service's answer for a solution without debug overwrites.
    /// </summary>
    public void ServeNoDebugOverwrites() => Serve("GET", "/projects/debug/overwrites$", new { resources = Array.Empty<object>() });

    /// <summary>
    /// Makes the orchestrator a first-party service (through the solutions service's settings)
    /// whose export answers with the given resources.
    /// </summary>
    public void ServeOrchestratorExport(params object[] resources)
    {
        Serve("GET", "solutions.test/api/settings", new Dictionary<string, object>
        {
            ["firstPartyServices"] = new[]
            {
                new { serviceName = "orchestrator", apiServiceName = "orchestrator", solutionsBaseApiRoute = "api/solutions", apiVersion = "1.0", openIdScopes = new[] { "OR.Solutions" } }
            }
        });
        Serve("POST", "orchestrator.test/api/solutions/export$", new { resources, files = Array.Empty<object>() });
    }

    public MemoryStorage Storage(Guid solutionKey) => Storages.GetOrAdd(solutionKey.ToString(), _ => new MemoryStorage());

    /// <summary>
    /// Answers requests whose method matches and whose URL matches the pattern with a JSON body.
    /// </summary>
    public void Serve(string method, string pattern, object body, HttpStatusCode status = HttpStatusCode.OK)
        => Routes.Add((method, pattern, _ => new HttpResponseMessage(status)
        {
            Content = new StringContent(JsonSerializer.Serialize(body, AppJsonSerializerOptions.Default), Encoding.UTF8, "application/json")
        }));

    public void Dispose()
    {
        Scope.Dispose();
        Provider.Dispose();
    }

    private sealed class RoutingClientFactory(ResourceBuilderHost host) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new(new RoutingHandler(host));
    }

    private sealed class RoutingHandler(ResourceBuilderHost host) : HttpMessageHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var body = request.Content is null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
            lock (host.Requests)
            {
                host.Requests.Add((request.Method.Method, request.RequestUri!.ToString(), body));
            }

            var route = host.Routes.LastOrDefault(r => r.Method == request.Method.Method && Regex.IsMatch(request.RequestUri!.ToString(), r.Pattern));
            return route.Answer?.Invoke(request) ?? new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("not served") };
        }
    }
}

public sealed class MemoryStorage : IFileStorageProvider
{
    public ConcurrentDictionary<string, byte[]> Files { get; } = new(StringComparer.OrdinalIgnoreCase);

    private static string Normalize(string path) => path.Replace('\\', '/');

    public Task<bool> FileExistsAsync(string path, CancellationToken cancellationToken) => Task.FromResult(Files.ContainsKey(Normalize(path)));

    public Task<Stream> OpenFileAsync(string path, CancellationToken cancellationToken)
        => Files.TryGetValue(Normalize(path), out var bytes)
            ? Task.FromResult<Stream>(new MemoryStream(bytes))
            : throw new FileNotFoundException(path);

    public async Task WriteFileAsync(string path, Stream content, CancellationToken cancellationToken)
    {
        using var copy = new MemoryStream();
        await content.CopyToAsync(copy, cancellationToken);
        Files[Normalize(path)] = copy.ToArray();
    }

    public Task DeleteFileAsync(string path, CancellationToken cancellationToken)
    {
        Files.TryRemove(Normalize(path), out _);
        return Task.CompletedTask;
    }

    public Task<string[]> GetFilesAsync(string? path, string searchPattern, CancellationToken cancellationToken)
    {
        var prefix = string.IsNullOrEmpty(path) ? string.Empty : Normalize(path).TrimEnd('/') + "/";
        var pattern = new Regex("^" + Regex.Escape(searchPattern).Replace("\\*", "[^/]*").Replace("\\?", "[^/]") + "$", RegexOptions.IgnoreCase);
        return Task.FromResult(Files.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && pattern.IsMatch(k[prefix.Length..])).ToArray());
    }

    public string Read(string path) => Encoding.UTF8.GetString(Files[Normalize(path)]);
}

public sealed class MemoryStorageFactory(ResourceBuilderHost host) : IFileStorageProviderFactory
{
    public Task<IFileStorageProvider> GetProviderAsync(ISolutionContext context, CancellationToken cancellationToken = default) => GetProviderAsync(context.Path, cancellationToken);

    public Task<IFileStorageProvider> GetProviderAsync(string path, CancellationToken cancellationToken = default)
        => Task.FromResult<IFileStorageProvider>(host.Storages.GetOrAdd(path, _ => new MemoryStorage()));

    public Task<IFileStorageProvider> GetCurrentUserProfileProviderAsync(ISolutionContext context, CancellationToken cancellationToken = default)
        => GetCurrentUserProfileProviderAsync(context.Path, cancellationToken);

    public Task<IFileStorageProvider> GetUserProfileProviderAsync(ISolutionContext context, string userId, CancellationToken cancellationToken = default)
        => GetProviderAsync($"profile:{userId}:{context.Path}", cancellationToken);

    public Task<IFileStorageProvider> GetCurrentUserProfileProviderAsync(string path, CancellationToken cancellationToken = default)
        => GetProviderAsync($"profile:me:{path}", cancellationToken);
}

public sealed class HostAccessProvider(ResourceBuilderHost host) : IAccessProvider
{
    public Task<string> GetResourceUrlAsync(string scope, CancellationToken cancellationToken)
        => Task.FromResult(host.Urls.GetValueOrDefault(scope));

    public Task<string> GetResourceUrlAsync(string scope, AuthenticationInfo authInfo, CancellationToken cancellationToken)
        => GetResourceUrlAsync(scope, cancellationToken);

    public Task<string> GetAccessTokenAsync(IEnumerable<string> scopes, bool force = false, CancellationToken cancellationToken = default)
        => Task.FromResult("token-" + string.Join("+", scopes));

    public Task<Guid?> GetUserKeyAsync(CancellationToken cancellationToken = default) => Task.FromResult<Guid?>(Guid.Empty);

    public Task<Guid?> GetTenantKeyAsync(CancellationToken cancellationToken = default) => Task.FromResult<Guid?>(host.TenantKey);

    public Task<Guid?> GetAccountKeyAsync(CancellationToken cancellationToken = default) => Task.FromResult<Guid?>(host.AccountKey);

    public bool IsGatewayIntegrationEnabled() => false;
}

public sealed class MemoryCacheProvider : ICacheProvider
{
    private readonly ConcurrentDictionary<string, object> _entries = new();

    public Task<object> GetAsync(string cacheKey, CancellationToken token = default) => Task.FromResult(_entries.GetValueOrDefault(cacheKey));

    public Task SetAsync(string cacheKey, object cacheValue, CancellationToken token = default)
    {
        _entries[cacheKey] = cacheValue;
        return Task.CompletedTask;
    }
}

public sealed class MemorySecretsProvider(ResourceBuilderHost host) : ISecretsProvider
{
    public Task UpsertSecretAsync(string secretId, string unencryptedValue, CancellationToken cancellationToken)
    {
        host.Secrets[secretId] = unencryptedValue;
        return Task.CompletedTask;
    }

    public Task DeleteSecretAsync(string secretId, CancellationToken cancellationToken)
    {
        host.Secrets.TryRemove(secretId, out _);
        return Task.CompletedTask;
    }

    public Task<string> GetSecretAsync(string secretId, CancellationToken cancellationToken) => Task.FromResult(host.Secrets.GetValueOrDefault(secretId));
}
