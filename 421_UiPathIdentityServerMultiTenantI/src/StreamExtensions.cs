/*
 * Provides the binary helpers that build and read email confirmation token payloads. The reader
 * and writer share one strict UTF-8 encoding and leave the underlying stream open. A
 * DateTimeOffset is stored as its UTC tick count, so writing and reading mirror each other.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UiPath.IdentityServer.MultiTenant.Identity
{
    internal static class StreamExtensions
    {
        /// <summary>
        /// The default encoding for builders to write strings.
        /// </summary>
        internal static readonly Encoding DefaultEncoding = new UTF8Encoding(false, true);

        /// <summary>
        /// Creates a new instance of <see cref="BinaryReader"/>.
        /// </summary>
        /// <param name="stream">The stream to read data from.</param>
        /// <returns>The new <see cref="BinaryReader"/>.</returns>
        public static BinaryReader CreateReader(this Stream stream)
        {
            // Because leaveOpen is true, disposing the reader leaves the stream open. Invalid
            // UTF-8 makes string reads throw, because the encoding throws on bad bytes.
            return new BinaryReader(stream, DefaultEncoding, true);
        }

        /// <summary>
        /// Creates a new instance of <see cref="BinaryWriter"/>.
        /// </summary>
        /// <param name="stream">The stream to write data to.</param>
        /// <returns>The new <see cref="BinaryWriter"/>.</returns>
        public static BinaryWriter CreateWriter(this Stream stream)
        {
            return new BinaryWriter(stream, DefaultEncoding, true);
        }

        /// <summary>
        /// Reads a <see cref="DateTimeOffset"/>.
        /// </summary>
        /// <param name="reader">Reader to read the <see cref="DateTimeOffset"/> from.</param>
        public static DateTimeOffset ReadDateTimeOffset(this BinaryReader reader)
        {
            // The offset is not stored, so a value written at +02:00 comes back as the same
            // instant at offset zero.
            return new DateTimeOffset(reader.ReadInt64(), TimeSpan.Zero);
        }

        /// <summary>
        /// Writes a <see cref="DateTimeOffset"/>.
        /// </summary>
        /// <param name="writer">Writer to write the <see cref="DateTimeOffset"/> to.</param>
        /// <param name="value"><see cref="DateTimeOffset"/> to write.</param>
        public static void Write(this BinaryWriter writer, DateTimeOffset value)
        {
            // This writes eight bytes, matching the ReadInt64 call in ReadDateTimeOffset.
            writer.Write(value.UtcTicks);
        }
    }
}
