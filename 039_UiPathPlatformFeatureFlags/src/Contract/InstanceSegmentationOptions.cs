/*
 * Holds segmentation attributes of a running service instance rather than of a request. Every
 * string starts empty, and custom options use an ordinal dictionary, so keys differing only in
 * case stay distinct.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Platform.FeatureFlags;

public class InstanceSegmentationOptions
{
    public string Environment { get; set; } = string.Empty;
    public string GeoShortName { get; set; } = string.Empty;
    public string ScaleUnitIndex { get; set; } = string.Empty;
    public string ServiceName { get; set; } = string.Empty;
    public string ServiceInstanceId { get; set; } = string.Empty;
    public Dictionary<string, string> CustomOptions { get; set; } = new Dictionary<string, string>(StringComparer.Ordinal);
}
