// Stand-in for the pipe library's formatters: turn a message into bytes and back.
using System.IO;

namespace H.Formatters
{
    public interface IFormatter
    {
        byte[] Serialize(object obj);

        T Deserialize<T>(byte[] bytes);
    }

    /// <summary>Messages as .NET binary serialization (the types must be [Serializable]).</summary>
    public class BinaryFormatter : IFormatter
    {
        public byte[] Serialize(object obj)
        {
            if (obj == null)
            {
                return new byte[0];
            }

            using (var stream = new MemoryStream())
            {
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public T Deserialize<T>(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return default(T);
            }

            using (var stream = new MemoryStream(bytes))
            {
                return (T)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
