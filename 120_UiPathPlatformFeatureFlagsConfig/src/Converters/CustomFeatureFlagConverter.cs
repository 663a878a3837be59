/*
 * Turns a JSON feature flag into the concrete flag class chosen by its "kind" and "version"
 * properties. ReadJson first loads the whole object into a JObject so that these properties can be
 * read before any target exists. Create then picks the class, and the serializer fills it from a
 * fresh reader over the same JObject. Writing and parameterless creation are not supported and
 * throw.
 */
namespace UiPath.Platform.FeatureFlags.ConfigMap.Converters;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

using UiPath.Platform.FeatureFlags.ConfigMap.Models;

internal class CustomFeatureFlagConverter : CustomCreationConverter<UiPathFeatureFlagBase>
{
    internal const string V1FeatureFlagVersion = "v1";
    internal const string V2FeatureFlagVersion = "v2";

    public override UiPathFeatureFlagBase Create(Type objectType)
    {
        throw new NotImplementedException();
    }

    public UiPathFeatureFlagBase? Create(Type objectType, JObject? jObject)
    {
        if (jObject == null)
            return null;

        // A missing or unrecognised version falls through to the v1 layout, while "v2" throws.
        var version = (string?)jObject.Property("version");
        // Kind is parsed case-insensitively, so "bool" or "BOOL" both give Bool; a missing or
        // unknown kind makes Enum.Parse throw.
        var ffKind = (UiPathFeatureFlagKind)Enum.Parse(
                typeof(UiPathFeatureFlagKind),
                (string)jObject.Property("kind")!,
                true);

        return version switch
        {
            V1FeatureFlagVersion => CreateV1(ffKind),
            V2FeatureFlagVersion => throw new NotImplementedException("V2 version of feature flag not supported!"),
            _ => CreateV1(ffKind),
        };
    }

    public UiPathFeatureFlagBase CreateV1(UiPathFeatureFlagKind ffKind)
    {
        return ffKind switch
        {
            UiPathFeatureFlagKind.Bool => new UiPathBoolFeatureFlag(),
            UiPathFeatureFlagKind.String => new UiPathStringFeatureFlag(),
            UiPathFeatureFlagKind.Int => new UiPathIntFeatureFlag(),
            UiPathFeatureFlagKind.Json => new UiPathJsonFeatureFlag(),
            _ => throw new NotImplementedException(),
        };
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        JObject? jObject = JObject.Load(reader);
        UiPathFeatureFlagBase? target = Create(objectType, jObject);
        if (target == null)
            return null;
        // A new reader is needed because JObject.Load has already consumed the original one.
        serializer.Populate(jObject.CreateReader(), target);
        return target;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        throw new NotImplementedException();
    }
}
