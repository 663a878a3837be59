using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.Themes;
using UiPath.Semantic.Activities.Attributes;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Extensions;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Services
{
    /// <summary>
    /// Builds the grouped list of detection types shown to the user and remembers per source/target
    /// schema pair which type the user picked. Section lists are cached and rebuilt only when the
    /// custom document models in user settings change.
    /// </summary>
    internal class DetectionTypeProvider : IDetectionTypeProvider
    {
        private readonly IPersistenceService _persistenceService;
        private readonly IUserSettingsProvider _userSettingsProvider;
        private readonly IClassifierService _classifierService;
        private readonly ITelemetryService _telemetryService;
        private readonly Config _config;

        private UserSettings _userSettings;
        private DetectionTypeSectionInfo[] _detectionTypeSectionInfos;
        private DUModel[] _previousCustomDUModels;

        public DetectionTypeProvider(IConfigService configService, IPersistenceService persistenceService,
            IUserSettingsProvider userSettingsProvider, IClassifierService classifierService, ITelemetryService telemetryService)
        {
            _config = configService.Get();
            _persistenceService = persistenceService;
            _userSettingsProvider = userSettingsProvider;
            _classifierService = classifierService;
            _telemetryService = telemetryService;
        }

        /// <summary>
        /// Flattens every section, so each access can rebuild the sections when the custom models
        /// changed.
        /// </summary>
        public DetectionTypeInfo[] DetectionTypeInfos =>
            DetectionTypeSectionInfos.SelectMany(s => s.DetectionTypeInfos).ToArray();

        public DetectionTypeSectionInfo[] DetectionTypeSectionInfos => GetDetectionTypeSectionInfos();

        public DetectionTypeData GetDetectionTypeData(DetectionType detectionType)
        {
            // Falls back to a plain conversion of the enum when no section lists the type, so the
            // result is never null.
            return DetectionTypeInfos.FirstOrDefault(d => d.DetectionType == detectionType)?.ToDetectionTypeData()
                ?? (DetectionTypeData)detectionType;
        }

        public async Task<DetectionTypeData> GetUserDetectionTypeAsync(Schema sourceSchema, Schema targetSchema, CancellationToken token)
        {
            // A saved choice may point at a custom model that was deleted since; the steps below
            // decide whether it can still be used.
            var persistenceDetectionType = await _persistenceService.GetUserClassification(sourceSchema, targetSchema);

            // Check if detection type exists at all
            if (string.IsNullOrEmpty(persistenceDetectionType?.CustomModelIdentifier))
                return persistenceDetectionType;

            // If the DU Model was not deleted, return the currently saved one
            if (_userSettingsProvider.UserSettings.DUModels?.FirstOrDefault(m => m.Id == persistenceDetectionType.CustomModelIdentifier) != null)
                return persistenceDetectionType;

            // If the base type for custom is not semistruct, return that, because we cant be sure
            // if the custom model is used anyway.
            if (persistenceDetectionType.DetectionType != DetectionType.Semistructured)
                return DetectionTypeInfos.FirstOrDefault(d => d.DetectionType == persistenceDetectionType.DetectionType)
                    ?.ToDetectionTypeData();
            // A semistructured choice whose custom model is gone cannot be restored, so the user
            // is asked again.
            return null;
        }

        public Task ClearUserDetectionTypeAsync(Schema sourceSchema, Schema targetSchema, CancellationToken token)
        {
            return _persistenceService.ClearUserClassification(sourceSchema, targetSchema);
        }

        public Task SaveUserDetectionTypeAsync(DetectionTypeData detectionType, Schema sourceSchema, Schema targetSchema, CancellationToken token)
        {
            // Types with no section attribute are not remembered; only types placed in a
            // predefined section are saved.
            var section = detectionType.DetectionType.TryGetAttribute(out DetectionTypeSectionAttribute _);
            if (!section)
            {
                return Task.CompletedTask;
            }

            return _persistenceService.SaveUserClassification(sourceSchema, targetSchema, detectionType);
        }

        public async Task<DetectionTypeData> GetCvBasedDetectionTypeAsync(IndicateElementData data, CancellationToken token)
        {
            var sourceType = await _classifierService.GetSourceType(data, token);

            // Cancellation is checked after the await as well, since the classifier may finish
            // after the token fired.
            if (sourceType == null || token.IsCancellationRequested)
            {
                // If the sourceType is null it's likely the result of an operation cancellation from the user side
                return null;
            }

            var detectionTypeData = GetDetectionTypeData(sourceType.DetectionType);
            // Overwrites the extractor type from the classifier on the data just built, keeping
            // the section's settings for the rest.
            detectionTypeData.UniversalExtractorType = sourceType.UniversalExtractorType;

            return detectionTypeData;
        }

        // This would ideally be in the service, but at the moment the validation errors
        // logic is in the IndicateElementActivityDesigner, we'll keep things consistent for now
        // and move it down along with the new Doc trigger logic
        public async Task<DetectionTypeDataResult> GetRecommendedDetectionTypeAsync(IndicateElementData data, bool isSource, bool sendTelemetry, CancellationToken token)
        {
            // Do not classify if comes from previous DataModel
            if (data.IsFromHistory)
            {
                // Every early return sets isComplete to false; only the final fallback to a
                // semistructured image reports true.
                return new DetectionTypeDataResult(DetectionType.Generic, isComplete: false);
            }

            // Do not classify on source input if comes from autopilot
            if (isSource && data.IsFromAutopilot)
            {
                return new DetectionTypeDataResult(DetectionType.Generic, isComplete: false);
            }

            if (token.IsCancellationRequested)
            {
                return new DetectionTypeDataResult(DetectionType.None, isComplete: false);
            }

            // first, try to infer the detection type
            if (TryInferDetectionType(data, isSource, out var detectionType))
            {
                // An inferred type wins over classification, so a saved schema or an autopilot
                // hint is not replaced by a fresh CV result.
                return new DetectionTypeDataResult(detectionType, isComplete: false);
            }

            // Skip classification when the document type picker is enabled
            if (_config.Settings.EnableDocTypePicker)
            {
                return new DetectionTypeDataResult(DetectionType.None, isComplete: false);
            }

            // Classification failures come back as None rather than throwing, so the None check
            // below also covers errors.
            detectionType = await ClassifyApplicationAsync(data, sendTelemetry, token);

            if (token.IsCancellationRequested)
            {
                return new DetectionTypeDataResult(DetectionType.None, isComplete: false);
            }

            if (detectionType.DetectionType != DetectionType.None)
            {
                return new DetectionTypeDataResult(detectionType, isComplete: false);
            }

            // Used when classification ran but found nothing usable.
            return new DetectionTypeDataResult(DetectionType.SemistructuredImage, isComplete: true);
        }

        private DetectionTypeSectionInfo[] GetDetectionTypeSectionInfos()
        {
            // User settings are read again on each call so changes made in another window are
            // picked up.
            _userSettings = _userSettingsProvider.UserSettings;
            var customDuModels = _userSettings.DUModels ?? Array.Empty<DUModel>();
            // Returns the cached sections when the models are unchanged; the first call always
            // builds, since the previous list starts as null.
            if (!CustomDUModelsChanged(customDuModels))
                return _detectionTypeSectionInfos;

            // Every enum value still gets an entry, but only those listed in config are enabled.
            var keepOnlyPredefinedTypes = _config.Settings.DetectionTypes;
            var custom = new DetectionTypeSectionInfo(DetectionTypeSection.None,
                    UiPath_ClipboardAI.SpecificDocumentsDescription, toolTip: UiPath_ClipboardAI.SpecificDocumentsToolTip,
                    iconKey: IconKeys.SpecificDocumentIcon);

            // Order here is the display order. Each section attribute on the enum must match one
            // of these sections, or First below throws.
            var categories = new List<DetectionTypeSectionInfo>
            {
                new DetectionTypeSectionInfo(DetectionTypeSection.SemistructuredTablesOrForms,
                    UiPath_ClipboardAI.UniversalExtractorDescription, UiPath_ClipboardAI.UniversalExtractorGreatFor,
                    toolTip: UiPath_ClipboardAI.UniversalExtractorToolTip, iconKey: IconKeys.SemiStructuredIcon),
                custom,
                new DetectionTypeSectionInfo(DetectionTypeSection.PlainImage,
                    UiPath_ClipboardAI.PlainTextDescription, UiPath_ClipboardAI.PlainTextGreatFor,
                    toolTip: UiPath_ClipboardAI.PlainTextToolTip, iconKey: IconKeys.PlainTextIcon),
                new DetectionTypeSectionInfo(DetectionTypeSection.KeyValuePair,
                    UiPath_ClipboardAI.TextractDescription, UiPath_ClipboardAI.KeyValuePairGreatFor,
                    toolTip: UiPath_ClipboardAI.TextractToolTip, iconKey: IconKeys.KeyValuePairIcon),
                new DetectionTypeSectionInfo(DetectionTypeSection.SemistructuredTabular,
                    UiPath_ClipboardAI.SemiStructuredDescription, UiPath_ClipboardAI.SemiStructuredGreatFor,
                    toolTip: UiPath_ClipboardAI.SemistructuredToolTip, iconKey: IconKeys.SemiStructuredIcon),
            };

            foreach (var detectionType in Enum.GetValues(typeof(DetectionType)).OfType<DetectionType>())
            {
                var enabled = keepOnlyPredefinedTypes.Any(d => d.Type.Equals(detectionType));
                var detectionTypeInfo = new DetectionTypeInfo(detectionType, enabled);

                var section = detectionType.TryGetAttribute(out DetectionTypeSectionAttribute sectionAttribute);
                if (!section)
                {
                    // An enum value with no section attribute gets its own section, named by its
                    // display name and added after the fixed ones.
                    var dynamicSection = new DetectionTypeSectionInfo(detectionType.GetDisplayName());
                    dynamicSection.AddDetectionTypeInfo(detectionTypeInfo);
                    categories.Add(dynamicSection);
                    continue;
                }

                var sectionInfo = categories.First(s => sectionAttribute.Section.Equals(s.Section));
                sectionInfo.AddDetectionTypeInfo(detectionTypeInfo);
            }

            foreach (var customModel in customDuModels)
            {
                var existingDetectionTypeInfo = custom.DetectionTypeInfos.FirstOrDefault(d =>
                    d.DetectionType.Equals(customModel.Type));
                // A custom model adds a new entry when its base type is not in the custom section
                // yet, is already taken by another model, or is Semistructured. Otherwise it takes
                // over the predefined entry, so one model per base type can reuse and enable it.
                if (existingDetectionTypeInfo == null || existingDetectionTypeInfo.CustomDuModelIdentifier != null || existingDetectionTypeInfo.DetectionType == DetectionType.Semistructured)
                {
                    var newType = new DetectionTypeInfo(customModel.Type, customModel.DisplayName, customModel.Id);
                    custom.AddDetectionTypeInfo(newType);
                    continue;
                }

                existingDetectionTypeInfo.IsEnabled = true;
                existingDetectionTypeInfo.CustomDuModelIdentifier = customModel.Id;
            }
            // keep track of custom models so that
            // when user opens another Indicate Element window, providers are not recreated
            // but new sections are created having in mind that the custom models could have changed
            _previousCustomDUModels = customDuModels;
            _detectionTypeSectionInfos = categories.ToArray();
            return _detectionTypeSectionInfos;
        }

        private bool CustomDUModelsChanged(DUModel[] customDUModels)
        {
            if (_previousCustomDUModels == null)
                return true;
            // comparing if the references are the same
            if (customDUModels != _previousCustomDUModels)
                return true;
            // comparing if the items are equal in the same order
            return !_previousCustomDUModels.AllWithIndex((duModel, index) => duModel == customDUModels[index]);
        }

        private async Task<DetectionTypeData> ClassifyApplicationAsync(IndicateElementData data, bool sendTelemetry, CancellationToken token)
        {
            // The timing event is sent only on success and only when the caller asks for it;
            // failures send the exception instead.
            var startTime = DateTime.UtcNow;
            var successfullyExecuted = true;

            try
            {
                return await GetCvBasedDetectionTypeAsync(data, token);
            }
            catch (Exception e)
            {
                successfullyExecuted = false;
                // Telemetry is fire-and-forget so a slow or failing send does not delay the
                // result.
                _telemetryService.SendExceptionAsync(e).DoNotAwait();
                return DetectionType.None;
            }
            finally
            {
                if (successfullyExecuted && sendTelemetry)
                {
                    _telemetryService.SendClassificationEvent(startTime, DateTime.UtcNow);
                }
            }
        }

        private static bool TryInferDetectionType(IndicateElementData data, bool isSource, out DetectionTypeData detectionType)
        {
            detectionType = DetectionTypeData.None;
            try
            {
                if (data == null)
                {
                    throw new ArgumentNullException(nameof(data));
                }

                // Try to infer the DetectionType for Application Input/Output parameter
                if (TryInferApplicationDetectionType(data, out detectionType))
                {
                    // An extracted schema whose type is None counts as not inferred and falls
                    // through to the source/destination rule.
                    return detectionType.DetectionType != DetectionType.None;
                }

                // If there is no information about DetectionType yet, it either means user
                // selected the same resources as before or has the classification disabled
                // Check if user made a selection for Destination (ie. they weren't interfered with)
                detectionType = isSource ? DetectionTypeData.None : new DetectionTypeData(DetectionType.Generic);

                return detectionType.DetectionType != DetectionType.None;
            }
            catch
            {
                // Do nothing, we don't want a failure to infer DetectionType to break ClipboardAI activity
                return false;
            }
        }


        private static bool TryInferApplicationDetectionType(IndicateElementData data, out DetectionTypeData detectionType)
        {
            detectionType = DetectionTypeData.None;
            // If extracted schema has information about DetectionType, reuse it
            // (when User selects a previously used resource or Application had Autopilot classification)
            if (data.ExtractedSchema != null)
            {
                // Schema data is used first even when InferredDetectionType is also set.
                detectionType = data.ExtractedSchema.DetectionTypeData;
            }
            // Otherwise, try to infer DetectionType from Autopilot
            // (when Automation Suite returns some information)
            else if (data.InferredDetectionType != DetectionType.None)
            {
                // Converted from the enum, so it holds no universal extractor type until the
                // override below.
                detectionType = data.InferredDetectionType;
            }

            // We currently only support the default universal extractor type for document summarizer, so we properly load
            // the component in Orchestrator. We'll re-enable complex and limited extractors once we support the type in the 
            // element processor
            if (data.InferredDetectionType == DetectionType.DocumentUnderstanding && !data.Text.IsNullOrWhiteSpace())
            {
                detectionType.UniversalExtractorType = UniversalExtractorType.Generic;
            }

            return detectionType.DetectionType != DetectionType.None;
        }
    }
}
