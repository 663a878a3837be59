using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace UiPath.Studio.Ipc.Shared
{
    public static class BinaryValueFactory
    {
        public static BinaryValue Create<T>(T value)
        {
            return new BinaryValue { Blob = BinaryFormatterUtils.Serialize(value) };
        }

        public static BinaryValue ToBinaryValue(this object instance)
        {
            return Create(instance);
        }
    }

    /// <summary>
    /// A value handed between processes as its binary-serialized form; unwrapped once, on first use.
    /// </summary>
    [System.Serializable]
    public class BinaryValue
    {
        private object _value;

        public byte[] Blob { get; set; }

        public object Unwrap()
        {
            return _value ?? (_value = UnwrapInternal());
        }

        public T Unwrap<T>() where T : class
        {
            return Unwrap() as T;
        }

        private object UnwrapInternal()
        {
            var result = BinaryFormatterUtils.Deserialize<object>(Blob);
            if (result != null)
            {
                Blob = null;
            }
            return result;
        }
    }

    public static class BinaryFormatterUtils
    {
        private static readonly BinaryFormatter _binaryFormatter = new BinaryFormatter();

        public static T Deserialize<T>(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) { return default(T); }
            using (var ms = new MemoryStream(bytes))
            {
                return (T)_binaryFormatter.Deserialize(ms);
            }
        }

        public static byte[] Serialize<T>(T toSerialize)
        {
            if (toSerialize == null) { return new byte[0]; }
            using (var ms = new MemoryStream())
            {
                _binaryFormatter.Serialize(ms, toSerialize);
                return ms.ToArray();
            }
        }
    }
}
