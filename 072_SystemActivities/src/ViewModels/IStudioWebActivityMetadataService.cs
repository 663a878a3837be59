/*
 * Gives localized property information for an activity type, keyed by string.
 */
using System.Collections.Generic;

namespace System.Activities.ViewModels;

public interface IStudioWebActivityMetadataService
{
    IReadOnlyDictionary<string, LocalizedPropertyInformation> GetPropertiesMetadata(Type activityType);
}
