using System.IO;
using System.Text;
using OpenMcdf;

namespace UiPath.Excel.OLE
{
    /// <summary>
    /// A length-prefixed UTF-16 string of the data spaces structures (UNICODE-LP-P4): its byte
    /// length, the characters, then zero padding to a multiple of 4 bytes.
    /// </summary>
    internal sealed class UnicodeLengthPrefixedString
    {
        public UnicodeLengthPrefixedString(string data)
        {
            Data = data;
        }

        public string Data { get; }

        public void Write(BinaryWriter writer)
        {
            var bytes = Encoding.Unicode.GetBytes(Data);
            writer.Write(bytes.Length);
            writer.Write(bytes);
            if (bytes.Length % 4 != 0)
            {
                writer.Write(new byte[4 - bytes.Length % 4]);
            }
        }

        public int Size => 4 + (Encoding.Unicode.GetByteCount(Data) + 3) / 4 * 4;
    }

    /// <summary>
    /// The names that the data spaces of an encrypted package use.
    /// </summary>
    internal static class OleConstants
    {
        public static readonly UnicodeLengthPrefixedString StrongEncryptionDataSpaceName = new UnicodeLengthPrefixedString("StrongEncryptionDataSpace");
        public static readonly UnicodeLengthPrefixedString StrongEncryptionTransformName = new UnicodeLengthPrefixedString("StrongEncryptionTransform");
        public static readonly UnicodeLengthPrefixedString DataSpacesFeature = new UnicodeLengthPrefixedString("Microsoft.Container.DataSpaces");
        public static readonly UnicodeLengthPrefixedString EncryptedPackageComponent = new UnicodeLengthPrefixedString("EncryptedPackage");
        public static readonly UnicodeLengthPrefixedString EncryptionTransformId = new UnicodeLengthPrefixedString("{FF9A3F03-56EF-4613-BDD5-5A41C1D07246}");
        public static readonly UnicodeLengthPrefixedString EncryptionTransformName = new UnicodeLengthPrefixedString("Microsoft.Container.EncryptionTransform");
    }

    /// <summary>
    /// OLE compound files (structured storage) and the data spaces structures that an encrypted
    /// Office package holds beside its EncryptionInfo and EncryptedPackage streams.
    /// </summary>
    internal static class Ole32
    {
        private static readonly byte[] Signature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        /// <summary>
        /// Creates (or replaces) a compound file.
        /// </summary>
        public static OleFile CreateFile(string path) => new OleFile(RootStorage.Create(path, OpenMcdf.Version.V3, StorageModeFlags.None));

        /// <summary>
        /// Transacted access keeps changes in memory until the file is committed; read-only
        /// sharing opens the file for reading only.
        /// </summary>
        public static OleFile OpenFile(string path, STGM access)
        {
            var write = (access & (STGM.Write | STGM.ReadWrite)) != 0 && (access & STGM.ShareDenyNone) != STGM.ShareDenyNone;
            var flags = (access & STGM.Transacted) != 0 ? StorageModeFlags.Transacted : StorageModeFlags.None;
            return new OleFile(RootStorage.Open(path, FileMode.Open, write ? FileAccess.ReadWrite : FileAccess.Read, flags));
        }

        /// <summary>
        /// True when the file starts with the compound file signature.
        /// </summary>
        public static bool IsStorageFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(null, path);
            }
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var header = new byte[Signature.Length];
                var read = stream.Read(header, 0, header.Length);
                if (read < header.Length)
                {
                    return false;
                }
                for (var i = 0; i < header.Length; i++)
                {
                    if (header[i] != Signature[i])
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// The \x06DataSpaces\Version stream: the feature name and reader, updater and writer
        /// versions 1.0.
        /// </summary>
        public static void WriteDataSpaceVersionInfo(Stream stream)
        {
            using (var writer = new BinaryWriter(stream, Encoding.Unicode, true))
            {
                OleConstants.DataSpacesFeature.Write(writer);
                WriteVersions(writer);
            }
        }

        /// <summary>
        /// The \x06DataSpaces\DataSpaceMap stream: one entry mapping the EncryptedPackage stream to
        /// the strong encryption data space.
        /// </summary>
        public static void WriteDataSpaceMap(Stream stream)
        {
            using (var writer = new BinaryWriter(stream, Encoding.Unicode, true))
            {
                writer.Write(8); // header length
                writer.Write(1); // entry count
                var entryLength = 4 + 4 + 4 + OleConstants.EncryptedPackageComponent.Size + OleConstants.StrongEncryptionDataSpaceName.Size;
                writer.Write(entryLength);
                writer.Write(1); // reference component count
                writer.Write(0); // the component is a stream
                OleConstants.EncryptedPackageComponent.Write(writer);
                OleConstants.StrongEncryptionDataSpaceName.Write(writer);
            }
        }

        /// <summary>
        /// The data space definition: one transform, the strong encryption transform.
        /// </summary>
        public static void WriteDataSpaceDefinition(Stream stream)
        {
            using (var writer = new BinaryWriter(stream, Encoding.Unicode, true))
            {
                writer.Write(8); // header length
                writer.Write(1); // transform reference count
                OleConstants.StrongEncryptionTransformName.Write(writer);
            }
        }

        /// <summary>
        /// The \x06Primary stream of the transform: the encryption transform's header and an empty
        /// encryption transform info.
        /// </summary>
        public static void WriteTransformInfo(Stream stream)
        {
            using (var writer = new BinaryWriter(stream, Encoding.Unicode, true))
            {
                writer.Write(4 + 4 + OleConstants.EncryptionTransformId.Size); // transform length
                writer.Write(1); // transform type
                OleConstants.EncryptionTransformId.Write(writer);
                OleConstants.EncryptionTransformName.Write(writer);
                WriteVersions(writer);
                writer.Write(0); // encryption name: empty
                writer.Write(0); // encryption block size
                writer.Write(0); // cipher mode
                writer.Write(4); // reserved
            }
        }

        private static void WriteVersions(BinaryWriter writer)
        {
            for (var i = 0; i < 3; i++)
            {
                writer.Write((ushort)1);
                writer.Write((ushort)0);
            }
        }
    }
}
