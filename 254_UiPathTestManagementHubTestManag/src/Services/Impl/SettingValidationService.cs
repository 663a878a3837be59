/*
 * Turns a setting key and its JSON value into a typed settings model and checks it before it is
 * accepted. ValidateModel runs its steps in a fixed order. First the key must appear in
 * ValidSettings.NameToType. Then the JSON is deserialized into the type mapped to that key,
 * read-only models are rejected, and the request scope must be one the model allows. Finally a
 * validator from the injected factory checks the model, and the model is returned only if every
 * step passes. GetModelFromValue only deserializes and runs none of these checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
	public class SettingValidationService : ISettingValidationService
	{
		private readonly IValidatorFactory _validatorFactory;

		public SettingValidationService(IValidatorFactory validatorFactory)
		{
			_validatorFactory = validatorFactory ?? throw new ArgumentNullException(nameof(validatorFactory));
		}

		public CoreSettingBase ValidateModel(SetSetting setSetting)
		{
			// This runs first so that an unknown key is reported with the settings error code
			// before GetModelAndTypeFromValue indexes NameToType with it.
			ValidateKey(setSetting);

			(CoreSettingBase model, Type modelType) = GetModelAndTypeFromValue(setSetting.Key, setSetting.Value);

			// The "as" cast gives null when the JSON is null or the mapped type does not derive
			// from CoreSettingBase.
			if(model == null)
			{
				throw new Exception($"Model could not be created for type '{modelType}': {setSetting.Value}");
			}

			if (model.IsReadOnly)
			{
				throw new CustomInvalidOperationException(
				ApplicationErrorCode.GeneralValidationError,
				string.Format(ErrorCodes.Validation_Settings_NotAllowedToModifyInternalSettings, setSetting.Key),
				new Dictionary<string, object> {
							{ "key", setSetting.Key }
				});
			}

			// The scope is checked before the validator runs, so a disallowed scope is reported
			// even when the value itself would also fail validation.
			ValidateAllowedScopes( setSetting,  model, modelType);

			var validationResult = GetValidationResult(modelType, model);
			// All validator failures are thrown together in one exception rather than one at a
			// time.
			if(!validationResult.IsValid)
				throw new CustomValidationException(validationResult.Errors);

			return model;
		}

		/// <summary>
		/// The string is parsed first, so malformed JSON throws from JToken.Parse before any
		/// deserialization happens.
		/// </summary>
		public CoreSettingBase GetModelFromValue(string settingKey, string settingValue)
		{
			(CoreSettingBase model, Type modelType) = GetModelAndTypeFromValue(settingKey, JToken.Parse(settingValue));
			return model;
		}
		public CoreSettingBase GetModelFromValue(string settingKey, JToken settingValue)
		{
			(CoreSettingBase model, Type modelType) = GetModelAndTypeFromValue(settingKey, settingValue);
			return model;
		}
		private (CoreSettingBase model, Type modelType) GetModelAndTypeFromValue(string settingKey, JToken settingValue)
		{
			var modelType = ValidSettings.NameToType[settingKey];
			// The token's text is deserialized into the runtime type looked up from the key, so
			// one method serves every setting type.
			var model = JsonConvert.DeserializeObject(settingValue.ToString(), modelType) as CoreSettingBase;
			return (model, modelType);
		}

		private ValidationResult GetValidationResult(Type modelType, object model)
		{
			var validator = _validatorFactory.GetValidator(modelType);

			if(validator == null)
			{
				throw new Exception($"No validator configured for type: {modelType}");
			}

			// A ValidationContext over object lets the untyped validator from the factory handle
			// any model type.
			var context = new ValidationContext<object>(model);
			var result = validator.Validate(context);

			return result;
		}

		private static void ValidateKey(SetSetting setSetting)
		{
			if (!ValidSettings.NameToType.ContainsKey(setSetting.Key))
			{
				throw new CustomInvalidOperationException(
					ApplicationErrorCode.GeneralValidationError,
					string.Format(ErrorCodes.Validation_Settings_TheKeyIsNotAKnownSettingsKey, setSetting.Key),
					new KeyValuePair<string, object>("id", setSetting.Key));
			}

		}
		private static void ValidateAllowedScopes(SetSetting setSetting, object model, Type modelType)
		{
			var settings = (model as CoreSettingBase);
			if (settings == null) throw new Exception($"{modelType} is no {nameof(CoreSettingBase)}");

			var allowedScopes = settings.GetAllowedScopes();
			// The allowed scopes come from the model instance itself, and the error message lists
			// them joined by commas.
			if (!allowedScopes.Contains(setSetting.Scope))
			{
				throw new CustomInvalidOperationException(
				ApplicationErrorCode.GeneralValidationError,
				string.Format(ErrorCodes.Validation_Settings_TheScopeIsNotAllowedForKeyAllowedScopesAre, setSetting.Scope.ToString() , setSetting.Key, string.Join(',', allowedScopes)), 
				new Dictionary<string, object> {
							{ "scope", setSetting.Scope },
							{ "key", setSetting.Key},
							{ "allowedScopes", allowedScopes }
					});
			}
		}

	}
}
