/*
 * Replaces secret values with "***" before settings or form fields are handed on. A setting's JSON
 * value is parsed into a typed model by the validation service. Each non-empty encrypted property
 * of that model is overwritten, and the model is serialized into a mapped copy of the DTO.
 */
using AutoMapper;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;
public class MaskingService : IMaskingService
{
    private readonly ISettingValidationService _settingValidationService;
    private readonly IMapper _mapper;

    public MaskingService(ISettingValidationService settingValidationService, IMapper mapper)
    {
        _settingValidationService = settingValidationService ?? throw new ArgumentNullException(nameof(settingValidationService));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
    }
    public SettingDto Mask(SettingDto setting)
    {
        var settingModel = _settingValidationService.GetModelFromValue(setting.Key, setting.Value);

        var encryptedProperties = settingModel.EncryptedSettings();

        // With no encrypted properties, the original instance is returned unchanged rather than a
        // copy.
        if (!encryptedProperties.Any())
            return setting;

        foreach (var encryptedProperty in encryptedProperties)
        {
            var propertyStringValue = encryptedProperty.GetValue(settingModel)?.ToString();
            // Null or empty secrets are left as they are, so an unset secret stays distinguishable
            // from a set one.
            if (string.IsNullOrEmpty(propertyStringValue))
            {
                continue;
            }

            encryptedProperty.SetValue(settingModel, "***");
        }

        // The masked model goes into a mapped copy; the incoming setting's Value is not reassigned
        // here.
        var maskedSetting = _mapper.Map<SettingDto>(setting);
        maskedSetting.Value = JToken.FromObject(settingModel);
        return maskedSetting;
    }

    public IEnumerable<FormFieldDto> Mask(IEnumerable<FormFieldDto> formFields)
    {
        // Select is deferred, so masking runs only when the result is enumerated. Non-password
        // fields and password fields with empty defaults pass through as the same instances.
        return formFields.Select(x => x.FormFieldValueType == FormFieldValueType.Password && !string.IsNullOrEmpty(x.DefaultValueAsString)
                ? x.SetValue("***")
                : x);
    }

}
