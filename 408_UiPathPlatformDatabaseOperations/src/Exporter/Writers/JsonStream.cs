/*
 * Exposes a SequentialJsonSerializer's sequence of byte arrays as a stream. The base class pulls
 * bytes through GetNext and checks HasMoreData, and a checksum is computed while doing so.
 * _currentPosition indexes into the current array, and both methods advance the shared enumerator
 * when an array is used up. A null array ends the stream. Disposing releases both the serializer
 * and its enumerator.
 */
using System.Text;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers
{
    /// <summary>
    /// Converts a sequential json serializer to the equivalent stream, while also computing the checksum based on a hashing algorithm
    /// </summary>
    public class JsonStream : CheckedsummedStream
    {
        private readonly SequentialJsonSerializer _jsonSerializer;
        private readonly IEnumerator<byte[]> _serializerEnumerator;

        /// <summary>
        /// Index of the next byte to return within the current array. It is reset to 0 each time
        /// the enumerator moves.
        /// </summary>
        private int _currentPosition;

        public JsonStream(SequentialJsonSerializer jsonSerializer) : this(jsonSerializer, DefaultValues.Hashing.HashingAlgorithmName, DefaultValues.Encoding)
        {
        }
        
        public JsonStream(SequentialJsonSerializer jsonSerializer, string hashAlgorithmName, Encoding encoding) : base(hashAlgorithmName, encoding)
        {
            _jsonSerializer = jsonSerializer;
            _serializerEnumerator = jsonSerializer.GetEnumerator();
        }

        /// <summary>
        /// Yields up to count bytes, crossing array boundaries as needed. With arrays of 3 and 5
        /// bytes and a count of 4, it yields the 3 bytes of the first array, moves on, and yields
        /// byte 0 of the second, leaving _currentPosition at 1. Because the method is an iterator,
        /// its state changes happen only as the caller enumerates.
        /// </summary>
        protected override IEnumerable<byte> GetNext(int count)
        {
            if (_serializerEnumerator == null)
            {
                throw new InvalidOperationException("Invalid serializer. Enumerator not found");
            }

            // A null Current is treated as not yet started, so one MoveNext is tried before
            // ending.
            if (_serializerEnumerator.Current == null && !_serializerEnumerator.MoveNext())
            {
                yield break;
            }

            if (_serializerEnumerator.Current == null)
            {
                yield break;
            }

            for(var i = 0; i < count; i++)
            {
                if (_currentPosition < _serializerEnumerator.Current.Length)
                {
                    yield return _serializerEnumerator.Current[_currentPosition];
                }
                else if (_serializerEnumerator.MoveNext())
                {
                    _currentPosition = 0;

                    if (_serializerEnumerator.Current == null)
                    {
                        yield break;
                    }

                    yield return _serializerEnumerator.Current[_currentPosition];
                }
                else
                {
                    yield break;
                }

                // Runs only after a byte is yielded. After a move, it steps past the byte just
                // returned at index 0.
                _currentPosition++;
            }
        }

        /// <summary>
        /// Reports whether another byte exists. It may advance the enumerator, so it must share
        /// state with GetNext rather than peek.
        /// </summary>
        protected override bool HasMoreData()
        {
            if (_serializerEnumerator == null)
            {
                throw new InvalidOperationException("Invalid serializer. Enumerator not found");
            }

            if (_serializerEnumerator.Current == null && !_serializerEnumerator.MoveNext())
            {
                return false;
            }

            if (_serializerEnumerator.Current == null)
            {
                return false;
            }

            if (_currentPosition < _serializerEnumerator.Current.Length)
            {
                return true;
            }

            if (_serializerEnumerator.MoveNext())
            {
                _currentPosition = 0;
                return _serializerEnumerator.Current != null;
            }

            return false;
        }

        /// <summary>
        /// Disposes the serializer and enumerator only when called from Dispose, not from a
        /// finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _jsonSerializer?.Dispose();
                _serializerEnumerator?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
