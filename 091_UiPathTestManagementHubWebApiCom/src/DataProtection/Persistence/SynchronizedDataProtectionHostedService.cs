/*
 * Loads the data protection key ring at startup. The load runs inside a required unit of work and
 * inside the callback of a synchronizer named "TestManagerKeyRingInitialization", so that several
 * instances starting together coordinate first-time key ring initialization. Any failure is logged
 * and swallowed, so host startup carries on even if the key ring did not load.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.DataProtection.KeyManagement.Internal;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Synchronization;

namespace UiPath.TestManagementHub.WebApiCommon.DataProtection.Persistence;

public class SynchronizedDataProtectionHostedService : IHostedService
{
    private readonly IKeyRingProvider _keyRingProvider;
    private readonly ISynchronizerFactory _synchronizerFactory;
    private readonly ILogger<SynchronizedDataProtectionHostedService> _logger;
    private readonly IUnitOfWorkProvider _uowProvider;

    /// <summary>
    /// Uses NullLoggerFactory, so both the success and failure messages are discarded when this
    /// constructor is chosen.
    /// </summary>
    public SynchronizedDataProtectionHostedService(IKeyRingProvider keyRingProvider, ISynchronizerFactory synchronizerFactory, IUnitOfWorkProvider uowProvider)
        : this(keyRingProvider, synchronizerFactory, NullLoggerFactory.Instance, uowProvider)
    {
    }

    public SynchronizedDataProtectionHostedService(IKeyRingProvider keyRingProvider, ISynchronizerFactory synchronizerFactory, ILoggerFactory loggerFactory, IUnitOfWorkProvider uowProvider)
    {
        _keyRingProvider = keyRingProvider;
        _synchronizerFactory = synchronizerFactory;
        _logger = loggerFactory.CreateLogger<SynchronizedDataProtectionHostedService>();
        _uowProvider = uowProvider;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // Created before the try block so it is disposed on every path. CompleteAsync is reached
        // only when the locked callback finishes without throwing.
        using var unitOfWork = _uowProvider.Create(TransactionOption.Required);

        try
        {
            var synchronizer = _synchronizerFactory.GetSynchronizer("TestManagerKeyRingInitialization");

            await synchronizer.LockAsync(cT =>
            {
                // Building the current key ring reads the stored keys through the configured
                // repository. If no usable default key exists, the key manager may create one and
                // store it.
                var keyRing = _keyRingProvider.GetCurrentKeyRing();
                _logger.LogInformation($"Key ring with default key KeyId:{keyRing.DefaultKeyId} was loaded during application startup.");
                return Task.CompletedTask;
            }, 500, cancellationToken);

            await unitOfWork.CompleteAsync(cancellationToken);
        }
        catch (System.Exception ex)
        {
            // Catches every exception, including cancellation. Nothing is rethrown, so StartAsync
            // completes and the host keeps starting.
            _logger.LogError(ex, "Key ring failed to load during application startup.");
        }
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
