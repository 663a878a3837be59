/*
 * Wraps a value as formatter-serialized bytes for sending over IPC and deserializes it lazily on
 * the receiving side, caching the result. Create and ToBinaryValue fill Blob through
 * BinaryFormatterUtils, and Unwrap reads Blob and keeps the object it produces.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Ipc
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

    [System.Serializable]
    public class BinaryValue
    {
        /// <summary>
        /// Holds the deserialized object or the instance given to FromInstance; while it is null,
        /// Unwrap keeps trying Blob.
        /// </summary>
        private object _value;

        public byte[] Blob { get; set; }

        public object Unwrap()
        {
            // A null result is not cached, so a Blob that deserializes to null is read again on
            // each call.
            return _value ?? (_value = UnwrapInternal());
        }

        public T Unwrap<T>() where T : class
        {
            // The as cast yields null, rather than throwing, when the stored object is not a T.
            return Unwrap() as T;
        }

        internal static BinaryValue FromInstance(object value)
        {
            // Blob stays null here, so Unwrap returns the instance without any serialization.
            return new BinaryValue { _value = value };
        }

        private object UnwrapInternal()
        {
            var result = BinaryFormatterUtils.Deserialize<object>(Blob);
            // Blob is dropped only after a non-null result, because _value now holds the object
            // and the bytes are no longer needed.
            if (result != null)
            {
                Blob = null;
            }
            return result;
        }
    }
}
