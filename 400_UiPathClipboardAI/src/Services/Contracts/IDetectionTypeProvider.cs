/*
 * Decides how copied or pasted data is detected. It exposes detection type infos and sections,
 * recommends a type for indicated element data, and offers a CV-based type. It also gets, saves
 * and clears a user's choice for a source and target schema pair, and maps an enum value to its
 * data.
 */
using UiPath.ClipboardAI.Models;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.API.Models;

namespace UiPath.ClipboardAI.Services.Contracts;

internal interface IDetectionTypeProvider
{
    DetectionTypeInfo[] DetectionTypeInfos { get; }

    DetectionTypeSectionInfo[] DetectionTypeSectionInfos { get; }
    
    Task<DetectionTypeDataResult> GetRecommendedDetectionTypeAsync(IndicateElementData data, bool isSource, bool sendTelemetry, CancellationToken token);

    Task<DetectionTypeData?> GetUserDetectionTypeAsync(Schema sourceSchema, Schema targetSchema, CancellationToken token);

    Task SaveUserDetectionTypeAsync(DetectionTypeData detectionType, Schema sourceSchema, Schema targetSchema, CancellationToken token);

    Task<DetectionTypeData> GetCvBasedDetectionTypeAsync(IndicateElementData data, CancellationToken token);

    Task ClearUserDetectionTypeAsync(Schema source, Schema target, CancellationToken token);

    /// <summary>
    /// A synchronous lookup with no cancellation token, unlike the other calls here.
    /// </summary>
    DetectionTypeData GetDetectionTypeData(DetectionType detectionType);
}
