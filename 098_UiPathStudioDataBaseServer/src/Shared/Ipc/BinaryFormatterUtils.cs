/*
 * Converts objects to and from byte arrays with one shared BinaryFormatter, and maps null and
 * empty to each other so that a missing value survives the round trip.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    public static class BinaryFormatterUtils
    {
        private static readonly BinaryFormatter _binaryFormatter = new BinaryFormatter();

        public static T Deserialize<T>(byte[] bytes)
        {
            // A null or zero-length array stands for a null value, so default(T) comes back
            // without the formatter being used.
            if (bytes == null || bytes.Length == 0) { return default(T); }
            using (var ms = new MemoryStream(bytes))
            {
                return (T)_binaryFormatter.Deserialize(ms);
            }
        }

        public static byte[] Serialize<T>(T toSerialize)
        {
            // Null becomes an empty array, which Deserialize turns back into null.
            if (toSerialize == null) { return new byte[0]; }
            using (var ms = new MemoryStream())
            {
                _binaryFormatter.Serialize(ms, toSerialize);
                ms.Seek(0, SeekOrigin.Begin);
                return ms.GetBuffer();
            }
        }
    }
}
