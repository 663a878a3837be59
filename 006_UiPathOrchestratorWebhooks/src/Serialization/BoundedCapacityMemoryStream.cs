/*
 * MemoryStream that throws InvalidOperationException once a write would push its length past a
 * fixed byte limit, so oversized output fails early.
 */
using System;
using System.IO;

namespace UiPath.Orchestrator.Webhooks.Serialization;

/// <summary>
///     A special case of a <see cref="MemoryStream"/> that also respects maximum capacity.
/// </summary>
internal sealed class BoundedCapacityMemoryStream : MemoryStream
{
    public BoundedCapacityMemoryStream(int boundedCapacity)
    {
        BoundedCapacity = boundedCapacity;
    }

    public int BoundedCapacity { get; }

    public override void Write(byte[] buffer, int offset, int count)
    {
        // Compares current length plus the incoming count with the limit. With a limit of 10 and
        // length 8, a 3-byte write throws, while a 2-byte write is accepted.
        if (Length + count > BoundedCapacity)
        {
            throw new InvalidOperationException($"Stream max capacity quota ({BoundedCapacity}) as reached");
        }
        base.Write(buffer, offset, count);
    }
}
