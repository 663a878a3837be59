using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using Enterprise.Tests.P422;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.CredentialStores;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Assets;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Core.Model.CredentialStore;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.Core.Services.CredentialStoreHosts;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Resources.Enums;
using Xunit;

namespace Enterprise.Tests.P133;

public class CredentialStoreHostsServiceTests
{
    private sealed class Setup : IDisposable
    {
        public readonly PackagesTestHost Host = new(typeof(ApplicationPackagesTestModule));
        public readonly HostRows Hosts = new();
        public readonly StoreRows Stores = new();
        public readonly MemoryRepository<UiRobotCredential, long> RobotCredentials = new();
        /// <summary>The proxy's answer to a health or credentials check: null passes.</summary>
        public Func<string, Exception> ProxyFailure = _ => null;

        public Setup()
        {
            Host.Resolve<IIocManager>().IocContainer.Register(
                Component.For<IUiPathRepository<UiCredentialStoreHost>>().Instance(Hosts),
                Component.For<IUiPathRepository<UiCredentialStore>>().Instance(Stores),
                Component.For<IRepository<UiRobotCredential, long>>().Instance(RobotCredentials),
                Component.For<IRepository<UiAssetValue, long>>().Instance(new MemoryRepository<UiAssetValue, long>()),
                Component.For<IRepository<UiBucket, long>>().Instance(new MemoryRepository<UiBucket, long>()),
                Component.For<IOptions<CredentialsProxyOptions>>().Instance(Options.Create(new CredentialsProxyOptions())),
                Component.For<IDataProtectionService>().Instance(Proxy.Of<IDataProtectionService>(call => Task.FromResult(
                    call.Method.Name == nameof(IDataProtectionService.ProtectAsync) ? "protected:" + call.Arguments[0] : ((string)call.Arguments[0]).Replace("protected:", "")))).Named("protection").IsDefault(),
                Component.For<IHostedSecureStoreClientFactory>().Instance(Proxy.Of<IHostedSecureStoreClientFactory>(_ => Task.FromResult(
                    Proxy.Of<IHostedSecureStoreClient>(check => ProxyFailure(check.Method.Name) is Exception e ? Task.FromException(e) : Task.CompletedTask)))).Named("proxies").IsDefault());
        }

        public ICredentialStoreHostsService Service => Host.Resolve<ICredentialStoreHostsService>();

        public void Dispose() => Host.Dispose();
    }

    /// <summary>
    /// Keeps each secret as it was saved: the rows themselves are the managers' objects.
    /// </summary>
    internal sealed class HostRows : MemoryRepository<UiCredentialStoreHost, long>, IUiPathRepository<UiCredentialStoreHost>
    {
        public List<string> SavedSecrets { get; } = new();

        public override UiCredentialStoreHost Insert(UiCredentialStoreHost entity)
        {
            SavedSecrets.Add(entity.Secret);
            return base.Insert(entity);
        }

        public override UiCredentialStoreHost Update(UiCredentialStoreHost entity)
        {
            SavedSecrets.Add(entity.Secret);
            return base.Update(entity);
        }
    }

    /// <summary>
    /// Stores whose query answers the data library's asynchronous reads, as its own queries do.
    /// </summary>
    internal sealed class StoreRows : MemoryRepository<UiCredentialStore, long>, IUiPathRepository<UiCredentialStore>
    {
        public override IQueryable<UiCredentialStore> GetAll() => new AsyncRows<UiCredentialStore>(Rows.AsQueryable());
    }

    private static CredentialStoreHostDto Dto(string secret = "a2V5", string url = "https://proxy.test", long id = 0)
        => new() { Id = id, Name = "proxy", Url = url, Secret = secret };

    [Fact]
    public async Task A_host_is_saved_with_its_secret_protected_and_answered_with_the_placeholder_which_keeps_the_secret_on_update()
    {
        using var setup = new Setup();

        var created = await setup.Host.Request(() => setup.Service.CreateAsync(Dto()));
        Assert.Equal(Placeholders.PasswordPlaceholder, created.Secret);
        Assert.Equal("protected:a2V5", setup.Hosts.SavedSecrets.Last());

        await setup.Host.Request(() => setup.Service.UpdateAsync(Dto(Placeholders.PasswordPlaceholder, "https://PROXY.test", created.Id)));
        Assert.Equal(new[] { "protected:a2V5", "protected:a2V5" }, setup.Hosts.SavedSecrets);
        var moved = await Assert.ThrowsAsync<BadRequestException>(() => setup.Host.Request(() => setup.Service.UpdateAsync(Dto(Placeholders.PasswordPlaceholder, "https://other.test", created.Id))));
        Assert.Equal(ErrorCode.CredentialStoreHostUrlUpdateRequiresSecretResubmission, moved.Code);
        Assert.Equal(Placeholders.PasswordPlaceholder, (await setup.Host.Request(() => setup.Service.GetInstanceAsync(created.Id))).Secret);
    }

    [Theory]
    [InlineData("http://proxy.test", "a2V5", null, ErrorCode.CredentialStoreHostUrlMustBeHttps)]
    [InlineData("https://proxy.test", "not base64!", null, ErrorCode.CredentialStoreHostBadSecretFormat)]
    [InlineData("https://proxy.test", "a2V5", "CheckHealth", ErrorCode.CredentialStoreHostHealthRequestFailed)]
    [InlineData("https://proxy.test", "a2V5", "CheckCredentials", ErrorCode.CredentialStoreHostAuthHealthRequestFailed)]
    public async Task A_host_that_fails_a_check_is_not_created(string url, string secret, string failingCheck, ErrorCode expected)
    {
        using var setup = new Setup { ProxyFailure = check => check == failingCheck ? new InvalidOperationException() : null };

        var refused = await Assert.ThrowsAsync<BadRequestException>(() => setup.Host.Request(() => setup.Service.CreateAsync(Dto(secret, url))));

        Assert.Equal(expected, refused.Code);
        Assert.Empty(setup.Hosts.Rows);
    }

    [Fact]
    public async Task A_host_with_credential_stores_is_deleted_only_when_forced_and_takes_its_stores_along()
    {
        using var setup = new Setup();
        var created = await setup.Host.Request(() => setup.Service.CreateAsync(Dto()));
        setup.Stores.Insert(new UiCredentialStore { Type = "Hosted", HostId = created.Id });

        var inUse = await Assert.ThrowsAsync<BadRequestException>(() => setup.Host.Request(() => setup.Service.DeleteAsync(created.Id, null)));
        Assert.Equal(ErrorCode.CannotDeleteCredentialStoreHostInUse, inUse.Code);

        await setup.Host.Request(() => setup.Service.DeleteAsync(created.Id, true));
        Assert.Empty(setup.Stores.Rows);
        Assert.Empty(setup.Hosts.Rows);
    }

    [Fact]
    public async Task A_credential_store_that_a_robot_keeps_its_credentials_in_is_in_use()
    {
        using var setup = new Setup();
        setup.RobotCredentials.Insert(new UiRobotCredential { UserName = "bot", CredentialStoreId = 4 });
        var stores = setup.Host.Resolve<UiPath.Orchestrator.Core.Services.CredentialStores.CredentialStoresManager>();

        await stores.EnsureNoRobotsLinkedToCredentialStore(new long[] { 3 });
        var inUse = await Assert.ThrowsAsync<BadRequestException>(() => stores.EnsureNoRobotsLinkedToCredentialStore(new long[] { 3, 4 }));
        Assert.Equal(ErrorCode.CannotDeleteCredentialStoreInUse, inUse.Code);
    }
}

/// <summary>
/// Rows in memory that also answer the data library's asynchronous reads.
/// </summary>
internal sealed class AsyncRows<T> : IQueryable<T>, IDbAsyncEnumerable<T>
{
    private readonly IQueryable<T> _rows;

    public AsyncRows(IQueryable<T> rows) => _rows = rows;

    public Type ElementType => _rows.ElementType;
    public Expression Expression => _rows.Expression;
    public IQueryProvider Provider => new AsyncProvider(_rows.Provider);
    public IEnumerator<T> GetEnumerator() => _rows.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    public IDbAsyncEnumerator<T> GetAsyncEnumerator() => new AsyncEnumerator(_rows.GetEnumerator());
    IDbAsyncEnumerator IDbAsyncEnumerable.GetAsyncEnumerator() => GetAsyncEnumerator();

    private sealed class AsyncEnumerator : IDbAsyncEnumerator<T>
    {
        private readonly IEnumerator<T> _inner;
        public AsyncEnumerator(IEnumerator<T> inner) => _inner = inner;
        public T Current => _inner.Current;
        object IDbAsyncEnumerator.Current => Current;
        public Task<bool> MoveNextAsync(CancellationToken cancellationToken) => Task.FromResult(_inner.MoveNext());
        public void Dispose() => _inner.Dispose();
    }

    private sealed class AsyncProvider : IDbAsyncQueryProvider
    {
        private readonly IQueryProvider _inner;
        public AsyncProvider(IQueryProvider inner) => _inner = inner;
        public IQueryable CreateQuery(Expression expression) => throw new NotSupportedException();
        public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new AsyncRows<TElement>(_inner.CreateQuery<TElement>(expression));
        public object Execute(Expression expression) => _inner.Execute(expression);
        public TResult Execute<TResult>(Expression expression) => _inner.Execute<TResult>(expression);
        public Task<object> ExecuteAsync(Expression expression, CancellationToken cancellationToken) => Task.FromResult(Execute(expression));
        public Task<TResult> ExecuteAsync<TResult>(Expression expression, CancellationToken cancellationToken) => Task.FromResult(Execute<TResult>(expression));
    }
}
