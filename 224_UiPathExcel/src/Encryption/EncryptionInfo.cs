/*
 * Defines the base for encryption header models and a factory that picks the concrete reader from
 * the leading version. Only the agile layout is parsed; standard and unknown types throw
 * NotSupportedException.
 */
using System;
using System.IO;
using UiPath.Excel.OLE;

namespace UiPath.Excel.Encryption
{
    internal abstract class EncryptionInfo
    {
        public abstract EncryptionInfoType EncryptionInfoType { get; }

        public UiPath.Excel.OLE.Version EncryptionVersionInfo { get; protected set; }

        protected EncryptionInfo()
        {
        }
    }

    internal static class EncryptionInfoFactory
    {
        public static EncryptionInfo GetEncryptionInfo(OleStream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            var version = UiPath.Excel.OLE.Version.Read(stream);
            // Rewinds because AgileEncryptionInfo.Read reads the version again and rejects
            // anything but its expected one.
            stream.Seek(0, SeekOrigin.Begin);
            switch (version.AsEncryptionInfoType())
            {
                case EncryptionInfoType.Agile:
                    return AgileEncryptionInfo.Read(stream);
                case EncryptionInfoType.Standard:
                    throw new NotSupportedException();
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
