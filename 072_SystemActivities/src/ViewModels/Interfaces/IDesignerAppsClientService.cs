/*
 * Describes the apps designer client: request and result records for models, workflow info and
 * pages with their controls, and the service contract that returns them. Callers pick a model kind
 * by string, and the constants on the interface give the accepted kinds. Newer members have
 * default bodies that throw a feature-not-implemented exception, so hosts that lack the feature
 * fail only when the member is called.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces;

internal record DesignerAppsGetModelRequest
{
    /// <summary>
    /// Matches ModelKindAppVariables, so a request built without setting Kind asks for app
    /// variables.
    /// </summary>
    public string Kind { get; set; } = "appVariables";
}

internal record AppsWorkflowInfo
{
    public string WorlflowId { get; init; }
    public string AppFormId { get; init; }
    /// <summary>
    /// True only when AppFormId is non-null and non-empty; for example, "" gives false and "f1"
    /// gives true.
    /// </summary>
    public bool IsCodeBehind => !string.IsNullOrEmpty(AppFormId);
}

internal record AppsControlInfo
{
    public string Id { get; init; }
    public string Name { get; init; }
    public string Component { get; init; }
}

internal record AppsPageInfo
{
    public string Id { get; init; }
    public string FormId { get; init; }
    public string Title { get; init; }
    /// <summary>
    /// Starts as an empty array, so a page without controls can be iterated without a null check.
    /// </summary>
    public IReadOnlyList<AppsControlInfo> Controls { get; set; } = Array.Empty<AppsControlInfo>();
}

internal interface IDesignerAppsClientService
{
    public const string ModelKindAppVariables = "appVariables";
    public const string ModelKindCurrentPage = "currentPage";
    public const string AppsExpressionAnnotationKey = "expression";

    ValueTask<string> GetModelAsync(DesignerAppsGetModelRequest request);
    ValueTask<AppsWorkflowInfo> GetWorkflowInfoAsync();
    bool IsWebAppsProject { get; }
    ValueTask<ICollection<AppsPageInfo>> GetAllPagesAsync();

    /// <summary>
    /// NoInlining keeps MethodBase.GetCurrentMethod reporting this member rather than its caller,
    /// so the thrown exception names the right method.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [ExcludeFromCodeCoverage]
    ValueTask<Type> GetActionPropertiesTypeAsync() =>
        throw InterfaceExtensions.FeatureNotImplementedException(MethodBase.GetCurrentMethod(), "AppsClientServiceV3");

    [MethodImpl(MethodImplOptions.NoInlining)]
    [ExcludeFromCodeCoverage]
    void SetAppsExpressionAnnotation(Argument argument, string key, string value) =>
        throw InterfaceExtensions.FeatureNotImplementedException(MethodBase.GetCurrentMethod(), "AppsClientServiceV2");

    [MethodImpl(MethodImplOptions.NoInlining)]
    [ExcludeFromCodeCoverage]
    string GetAppsExpressionAnnotation(Argument argument, string key) =>
        throw InterfaceExtensions.FeatureNotImplementedException(MethodBase.GetCurrentMethod(), "AppsClientServiceV2");
}
