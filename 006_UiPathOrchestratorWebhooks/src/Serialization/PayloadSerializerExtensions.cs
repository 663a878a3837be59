/*
 * Serializes into a size-capped memory buffer and reports overflow as a false result instead of an
 * exception.
 */
using System;

namespace UiPath.Orchestrator.Webhooks.Serialization;

public static class PayloadSerializerExtensions
{
    public static bool TrySerialize(this IPayloadSerializer serializer, object payload, int maxSize, out byte[] buffer)
    {
        try
        {
            using (var stream = new BoundedCapacityMemoryStream(maxSize))
            {
                serializer.Serialize(stream, payload);
                buffer = stream.ToArray();
                return true;
            }
        }
        catch (InvalidOperationException)
        {
            buffer = Array.Empty<byte>();
            return false;
        }
    }
}
