/*
 * Turns a storage-client StorageLocation into JSON and back by copying it through the
 * TMStorageLocation and TMStorageContentPrefix helper types, which carry the bucket, the prefix
 * levels and the key. Both directions use the same SerializationSettings, so
 * GetStorageLocationFromJson reads the text that ToJson writes with the same camelCase names and
 * date rules.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UiPath.Storage.Client;
using UiPath.TestManagementHub.Attachment.Domain;
using UiPath.TestManagementHub.Common.Exceptions;

namespace UiPath.TestManagementHub.Attachment.Extensions;

/// <summary>
/// Provides extension methods for <see cref="StorageLocation"/>.
/// </summary>
public static class StorageLocationExtensions
{
    /// <summary>
    /// Both directions use these settings. Null members, such as a missing ContentPrefix, are left
    /// out of the output instead of being written as null. Property names are camel-cased, so Key
    /// is written as key.
    /// </summary>
    public static readonly JsonSerializerSettings SerializationSettings = new()
    {
        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        DateFormatHandling = DateFormatHandling.IsoDateFormat,
        NullValueHandling = NullValueHandling.Ignore,
        ContractResolver = new DefaultContractResolver
        {
            NamingStrategy = new CamelCaseNamingStrategy()
        }
    };

    /// <summary>
    /// Serializes a <see cref="StorageLocation"/> to a JSON string.
    /// </summary>
    /// <param name="storageLocation">The storage location.</param>
    /// <returns>A string, in JSON format, of the serialized <paramref name="storageLocation"/></returns>
    public static string ToJson(this StorageLocation storageLocation)
    {
        return JsonConvert.SerializeObject(ConvertFromStorageLocation(storageLocation), SerializationSettings);
    }

    /// <summary>
    /// Deserializes a <see cref="StorageLocation"/> from a JSON string.
    /// </summary>
    /// <param name="storageLocationAsJson">The JSON string.</param>
    public static StorageLocation GetStorageLocationFromJson(this string storageLocationAsJson)
    {
        // A JSON literal null deserializes to null, and ConvertToStorageLocation then returns null
        // rather than an empty location.
        var tmStorageLocation = JsonConvert.DeserializeObject<TMStorageLocation>(storageLocationAsJson, SerializationSettings);
        
        return ConvertToStorageLocation(tmStorageLocation);
    }

    /// <summary>
    /// A null input yields a null helper, which ToJson then serializes as the JSON text null.
    /// </summary>
    private static TMStorageLocation ConvertFromStorageLocation(StorageLocation storageLocation)
    {
        if (storageLocation == null) return null!;

        return new TMStorageLocation
        {
            Bucket = storageLocation.Bucket!,
            ContentPrefix = storageLocation.ContentPrefix == null ? 
                null! : 
                new TMStorageContentPrefix 
                {
                    Levels = storageLocation.ContentPrefix.Levels
                },
            Key = storageLocation.Key!,
        };
    }

    private static StorageLocation ConvertToStorageLocation(TMStorageLocation storageLocation)
    {
        if (storageLocation == null) return null!;

        // The prefix is rebuilt from the stored levels through the StorageContentPrefix
        // constructor. When no prefix was stored, the result keeps a null ContentPrefix.
        return new StorageLocation
        {
            Bucket = storageLocation.Bucket!,
            ContentPrefix = storageLocation.ContentPrefix == null ? 
                null! : 
                new StorageContentPrefix(storageLocation.ContentPrefix.Levels),
            Key = storageLocation.Key
        };
    }
}
