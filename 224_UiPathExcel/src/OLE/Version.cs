using System;
using System.IO;
using UiPath.Excel.Encryption;

namespace UiPath.Excel.OLE
{
    /// <summary>
    /// The major and minor version that starts an EncryptionInfo stream (two 16-bit values).
    /// </summary>
    internal sealed class Version : IEquatable<Version>
    {
        public Version(ushort major, ushort minor)
        {
            Major = major;
            Minor = minor;
        }

        public ushort Major { get; }
        public ushort Minor { get; }

        /// <summary>
        /// 4.4 is agile encryption; 2, 3 or 4 with minor 2 is standard encryption.
        /// </summary>
        public EncryptionInfoType AsEncryptionInfoType()
        {
            if (Major == 4 && Minor == 4)
            {
                return EncryptionInfoType.Agile;
            }
            if (Major >= 2 && Major <= 4 && Minor == 2)
            {
                return EncryptionInfoType.Standard;
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads four bytes and leaves the stream after them.
        /// </summary>
        public static Version Read(Stream stream)
        {
            var bytes = new byte[4];
            var read = 0;
            while (read < bytes.Length)
            {
                var count = stream.Read(bytes, read, bytes.Length - read);
                if (count == 0)
                {
                    throw new FileFormatException();
                }
                read += count;
            }
            return new Version(BitConverter.ToUInt16(bytes, 0), BitConverter.ToUInt16(bytes, 2));
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(Major);
            writer.Write(Minor);
        }

        public bool Equals(Version other) => other != null && Major == other.Major && Minor == other.Minor;

        public override bool Equals(object obj) => Equals(obj as Version);

        public override int GetHashCode() => (Major << 16) | Minor;
    }
}
