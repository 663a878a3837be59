/*
 * Reads and writes setting records. Each stored JSON value is turned into a typed settings model
 * through the validation service, and fields the model marks as encrypted pass through the data
 * protection service. Both GetAsync overloads load every record for a key, keep the one with the
 * highest scope, parse it and decrypt marked fields. SetSettingAsync creates or updates the record
 * for a key and tenant. The create and update hooks validate the SetSetting command, encrypt
 * marked fields and overwrite its Value with the result. The attribute runs the service in a
 * transactional unit of work.
 */
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// The service implementation that handles requests for operations with Settings.
/// </summary>
[UnitOfWork(isTransactional: true)]
public class SettingService : BaseEntityWithIdService<TestManagementDbContext, SettingEntity, SettingDto>, ISettingService
{
    private readonly IDataProtectionService _dataProtectionService;
    private readonly ISettingValidationService _settingValidationService;

    /// <summary>
    /// Constructor for SettingService
    /// </summary>
    public SettingService(
        IDbContextProvider<TestManagementDbContext> dbContextProvider,
        ISettingValidationService settingValidationService,
        IDataProtectionService dataProtectionService,
        IServiceUtilities<SettingService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
        _settingValidationService = settingValidationService ?? throw new ArgumentNullException(nameof(settingValidationService));
        _dataProtectionService = dataProtectionService ?? throw new ArgumentNullException(nameof(dataProtectionService));
    }

    /// <summary>
    /// Get asynchronous setting by key.
    /// </summary>
    public async Task<SettingDto> GetAsync(string key)
    {
        // Reads the winning record, parses it into its model and decrypts it, then puts the model
        // back into the DTO's Value so callers receive plaintext fields.
        var setting = await GetFromPersistence(key);
        var model = _settingValidationService.GetModelFromValue(key, setting.Value);
        var decryptedSetting = await DecryptFields(model);
        setting.Value = JToken.FromObject(decryptedSetting);
        return setting;
    }

    /// <summary>
    /// Gets the settings asynchronously.
    /// </summary>
    public async Task<T> GetAsync<T>() where T : CoreSettingBase
    {
        // The model type alone selects the key; a type missing from ValidSettings.TypeToName fails
        // with a plain Exception before any query runs.
        if (!ValidSettings.TypeToName.TryGetValue(typeof(T), out var key))
            throw new Exception("No key defined for this setting model");

        // The cast relies on the validation service building an instance of T for this key; any
        // other model type raises InvalidCastException.
        return (T)await GetModel(key);
    }

    protected override Task OnBeforeCreateAndMap(SettingEntity entity, ICommand command)
        => OnBeforeUpsert(entity, (SetSetting)command);

    protected override Task OnBeforeUpdateAndMap(SettingEntity entity, ICommand command)
        => OnBeforeUpsert(entity, (SetSetting)command);

    /// <summary>
    /// The target entity is passed along as the persisted state so that EncryptFields can resolve
    /// "***" placeholders against its stored value.
    /// </summary>
    private async Task OnBeforeUpsert(SettingEntity entity, SetSetting setSetting)
    {
        var model = _settingValidationService.ValidateModel(setSetting);
        var encryptedModel = await EncryptFields(model, entity);
        // The command object itself is rewritten, so after a save the caller's SetSetting holds
        // the encrypted form of the value.
        setSetting.Value = JToken.FromObject(encryptedModel);
    }
    
    public async Task<SettingDto> SetSettingAsync(SetSetting setSetting)
    {
        // An existing record is matched on both key and tenant; no match means a new record is
        // created for that tenant.
        var persistedSetting = await GetQueryable().FirstOrDefaultAsync(x => x.Key == setSetting.Key && x.TenantId == setSetting.TenantId, CancellationToken);

        if (persistedSetting is null)
        {
            persistedSetting = await CreateEntityAsync(setSetting);
        }
        else
        {
            // Updates the matched record by its id, which also runs the update hook with that
            // entity.
            persistedSetting = await UpdateEntityAsync(setSetting, persistedSetting.Id);
        }

        return MapToDto(persistedSetting);
    }
    private async Task<CoreSettingBase> GetModel(string key)
    {
        var setting = await GetFromPersistence(key);
        var model = _settingValidationService.GetModelFromValue(key, setting.Value);
        var decryptedSetting = await DecryptFields(model);
        return decryptedSetting;
    }

    private async Task<SettingDto> GetFromPersistence(string key)
    {
        // Loads every record with this key across all scopes, projected straight to DTOs.
        var settingsAllScopes = await _mapper.ProjectTo<SettingDto>(GetQueryable().Where(x => x.Key == key)).ToListAsync(CancellationToken);

        switch (settingsAllScopes.Count)
        {
            case 0:
                // No record for the key raises a not-found error that carries the key as its id.
                throw new CustomNotFoundException(string.Format(ErrorCodes.NotFound_Setting, key), new KeyValuePair<string, object?>("id", key));
            case 1:
                return settingsAllScopes.Single();
            default:
                // With several records the highest Scope wins; for records with Scope 0 and 1, the
                // one with 1 is returned.
                return settingsAllScopes.OrderByDescending(setting => setting.Scope).First();
        }
    }

    private async Task<T> DecryptFields<T>(T model) where T : CoreSettingBase
    {
        var propertiesToDecrypt = model.EncryptedSettings();
        if (!propertiesToDecrypt.Any())
        {
            return model;
        }

        foreach (var propertyToDecrypt in propertiesToDecrypt)
        {
            var encryptedValue = propertyToDecrypt.GetValue(model)?.ToString();
            // Null or empty fields were never encrypted, so they are left as they are.
            if (string.IsNullOrEmpty(encryptedValue))
            {
                continue;
            }

            var decryptedValue = await _dataProtectionService.UnprotectAsync(encryptedValue);
            propertyToDecrypt.SetValue(model, decryptedValue);
        }

        return model;
    }

    private async Task<CoreSettingBase> EncryptFields(CoreSettingBase updatedModel, SettingEntity? persistedSetting)
    {
        var propertiesToEncrypt = updatedModel.EncryptedSettings();
        if (!propertiesToEncrypt.Any())
        {
            return updatedModel;
        }

        // There is no persisted model when the entity has no stored value yet, as on a first
        // create.
        CoreSettingBase? persistedSettingModel = string.IsNullOrEmpty(persistedSetting?.Value)
                ? null
                : _settingValidationService.GetModelFromValue(persistedSetting.Key, persistedSetting.Value);

        foreach (var propertyToEncrypt in propertiesToEncrypt)
        {
            var updatedPlainValue = propertyToEncrypt.GetValue(updatedModel)?.ToString();
            if (string.IsNullOrEmpty(updatedPlainValue))
            {
                continue;
            }

            // "***" means the client did not change the secret: the stored ciphertext is copied
            // over unchanged rather than encrypted again.
            if (updatedPlainValue == "***")
            {
                var persistedValue = propertyToEncrypt.GetValue(persistedSettingModel)?.ToString();
                propertyToEncrypt.SetValue(updatedModel, persistedValue);
            }
            else
            {
                // Any other non-empty value is taken as new plaintext and replaced by its
                // protected form.
                var updatedEncryptedValue = await _dataProtectionService.ProtectAsync(updatedPlainValue);
                propertyToEncrypt.SetValue(updatedModel, updatedEncryptedValue);
            }
        }

        return updatedModel;
    }
}
