using System;
using System.IO;
using System.Runtime.Serialization;
using H.Formatters;

namespace UiPath.OutOfProcessUi.Common
{
    /// <summary>
    /// The form pipes' binary formatter: it writes the messages as the binary formatter does and reads
    /// only the pipe's message type T (a class of strings and flags); any other type named in a message
    /// is refused.
    /// </summary>
    public sealed class PipeMessageFormatter<T> : H.Formatters.IFormatter
    {
        private readonly BinaryFormatter _formatter = new BinaryFormatter();

        public byte[] Serialize(object obj) => _formatter.Serialize(obj);

        public TMessage Deserialize<TMessage>(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return default(TMessage);
            }

            using (var stream = new MemoryStream(bytes))
            {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new MessageBinder() };
                return (TMessage)formatter.Deserialize(stream);
            }
        }

        /// <summary>Binds the message type by its name alone, so messages naming another build's assembly still read.</summary>
        private sealed class MessageBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName) =>
                typeName == typeof(T).FullName
                    ? typeof(T)
                    : throw new SerializationException($"The pipe carries no '{typeName}'.");
        }
    }
}
