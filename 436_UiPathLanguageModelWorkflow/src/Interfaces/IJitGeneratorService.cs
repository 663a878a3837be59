/*
 * Asynchronously produces a custom Type with a caller-chosen name from a generating activity type
 * and bundle options.
 */
using System;
using System.Activities.ViewModels.Interfaces;
using System.Threading.Tasks;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IJitGeneratorService
{
    Task<Type> GenerateCustomTypeAsync(Type generatingActivityType, string customTypeName, BundleOptions options);
}
