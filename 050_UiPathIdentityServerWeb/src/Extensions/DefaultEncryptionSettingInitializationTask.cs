/*
 * Startup task that makes sure the host partition has an encryption key setting when per-tenant
 * encryption keys are enabled. It loads the host partition and looks up the
 * MultiTenancy.EncryptionKeyIdentifier setting there. Only when that setting is absent does it ask
 * the key provider to generate and store a key, and then it saves the returned value as that
 * setting for the host partition. Once the setting exists, later runs find it and do nothing.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Threading.Tasks;
using UiPath.DataProtection;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.IdentityServer.Web.Extensions
{
    public class DefaultEncryptionSettingInitializationTask : IStartupTask
    {
        private readonly ISettingService _settingService;
        private readonly EncryptionSettings _encryptionSettings;
        private readonly ILogger<DefaultEncryptionSettingInitializationTask> _logger;
        private readonly IKeyProvider _keyProvider;

        private readonly IPartitionService _partitionService;

        public DefaultEncryptionSettingInitializationTask(
            ISettingService settingService,
            IOptions<EncryptionSettings> encryptionSettings,
            ILogger<DefaultEncryptionSettingInitializationTask> logger,
            IKeyProvider keyProvider,
            IPartitionService partitionService)
        {
            _settingService = settingService;
            _encryptionSettings = encryptionSettings.Value;
            _logger = logger;
            _keyProvider = keyProvider;
            _partitionService = partitionService;
        }

        public async Task ExecuteAsync()
        {
            await AddDefaultEncryptionSetting();
        }

        private async Task AddDefaultEncryptionSetting()
        {
            // Missing options or the feature switched off leave the settings untouched.
            if (_encryptionSettings is null || !_encryptionSettings.EncryptionKeyPerTenant)
            {
                return;
            }

            var hostPartition = await _partitionService.GetHostPartitionAsync();
            // The setting is read by the partition Id but written further down by its GlobalId;
            // both come from the same host partition object.
            var setting = await _settingService.GetAsync("MultiTenancy.EncryptionKeyIdentifier",
                hostPartition.Id);

            if (setting != null)
            {
                return;
            }

            _logger.LogDebug("EncryptionKeyPerTenant feature is enabled, but the default encryptionKey is missing.");
            var encryptionKey =
                await _keyProvider.GenerateAndStoreEncryptionKeyAsync(hostPartition.Id, default);
            // A null key fails the task with a DataProtectionException instead of saving a setting
            // with no value.
            if (encryptionKey == null)
                throw new DataProtectionException(
                    Resource.GenerateAndStoreEncryptionKeyError);
            var defaultEncryptionSetting = new Setting
            {
                PartitionId = hostPartition.Id,
                Key = "MultiTenancy.EncryptionKeyIdentifier",
                Value = encryptionKey
            };

            _logger.LogDebug("Adding default encryption key setting: {setting}", defaultEncryptionSetting);
            await _settingService.CreateOrUpdateSettingsAsync(new[]
            {
                defaultEncryptionSetting
            }, hostPartition.GlobalId);
        }
    }
}
