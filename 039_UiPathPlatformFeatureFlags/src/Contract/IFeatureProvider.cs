/*
 * Declares how flags are read for one request's segmentation: as a whole key/value snapshot, or
 * one key as bool or string with a default.
 */
using System.Collections.Generic;

namespace UiPath.Platform.FeatureFlags;

public interface IFeatureProvider
{
    IEnumerable<KeyValuePair<string, string>> GetFeatureFlagsSnapshot(RequestSegmentationOptions requestOptions);
    bool GetBool(string key, RequestSegmentationOptions requestOptions, bool defaultValue);
    string GetString(string key, RequestSegmentationOptions requestOptions, string defaultValue);
}
