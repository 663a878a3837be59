/*
 * Works like BinaryValue, but gzips the serialized bytes before storing them in Blob and unzips
 * them before deserializing.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    public static class BinaryZipValueFactory
    {
        public static BinaryZipValue Create<T>(T value)
        {
            return new BinaryZipValue { Blob = ZipUtils.Zip(BinaryFormatterUtils.Serialize(value)) };
        }
    }

    [System.Serializable]
    public class BinaryZipValue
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

        internal static BinaryZipValue FromInstance(object value)
        {
            return new BinaryZipValue { _value = value };
        }

        private object UnwrapInternal()
        {
            // Example: Create(null) serializes to zero bytes, and these zip to a short but
            // non-empty gzip stream. Unzipping gives zero bytes again and deserializing gives
            // null, so Unwrap returns null and Blob is kept.
            var result = BinaryFormatterUtils.Deserialize<object>(ZipUtils.Unzip(Blob));
            if (result != null)
            {
                Blob = null;
            }
            return result;
        }

    }
}
