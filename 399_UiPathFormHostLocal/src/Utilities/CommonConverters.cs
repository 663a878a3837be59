/*
 * Converts objects to and from byte arrays with BinaryFormatter, so the two methods are inverse
 * operations. A null object maps to null, and an empty array maps back to null.
 */
namespace UiPath.Form.Host.Local.Utilities
{
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;

    public class CommonConverters
    {
        public object ByteArrayToObject(byte[] arrBytes)
        {
            using var memStream = new MemoryStream();
            var binForm = new BinaryFormatter();
            // The bytes are written and then rewound with Seek, because Deserialize reads from the
            // current position.
            memStream.Write(arrBytes, 0, arrBytes.Length);
            memStream.Seek(0, SeekOrigin.Begin);
            if (memStream.Length == 0)
            {
                return null;
            }
            return binForm.Deserialize(memStream);
        }
        public byte[] ObjectToByteArray(object obj)
        {
            if (obj == null) return null;
            var bf = new BinaryFormatter();
            var ms = new MemoryStream();
            bf.Serialize(ms, obj);
            return ms.ToArray();
        }
    }
}
