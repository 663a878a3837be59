/*
 * Adds an IsDynamic test to DataVariationType: true only for TestDataQueue and Entity, false for
 * every other value.
 */
using UiPath.Studio.Plugin.Workflow.Contracts.DataVariation.Models;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Testing.DataVariation;

public static class DataVariationSharedExtensions
{
    public static bool IsDynamic(this DataVariationType dataVariationType)
    {
        return dataVariationType switch
        {
            DataVariationType.TestDataQueue => true,
            DataVariationType.Entity => true,
            _ => false,
        };
    }
}
