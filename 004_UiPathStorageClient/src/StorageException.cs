/*
 * Defines the storage client's exception, which pairs a message and an optional inner exception
 * with a StorageExceptionCode so that callers can filter by kind. The safe write and copy helpers
 * in StorageClientExtensions filter this way on BucketNotFound. Static factories build the coded
 * cases with fixed messages.
 */
using System;
using UiPath.Storage.Client;

namespace UiPath.Storage.Client
{
    /// <summary>
    /// Generic exception thrown on storage client errors.
    /// </summary>
    [Serializable]
    public class StorageException : Exception
    {
        /// <exclude />
        public StorageException()
        {
        }

        /// <exclude />
        public StorageException(string message) : this(message, StorageExceptionCode.Unknown, null)
        {
        }

        /// <exclude />
        public StorageException(string message, Exception innerException) : this(message, StorageExceptionCode.Unknown, innerException)
        {
        }

        /// <exclude />
        public StorageException(string message, StorageExceptionCode code, Exception exception) : base(message, exception)
        {
            // Code is read-only and is set only here; the parameterless constructor leaves it at
            // the enum's default value.
            Code = code;
        }

        /// <summary>
        /// Secondary code to identify what kind of exception occurred.
        /// </summary>
        public StorageExceptionCode Code { get; }

        /// <summary>
        /// Marks a failure caused by the client configuration and keeps the underlying exception as
        /// the cause.
        /// </summary>
        public static StorageException InvalidClient(Exception exception)
        {
            return new StorageException("The client settings are invalid.", StorageExceptionCode.InvalidClient, exception);
        }

        /// <summary>
        /// The bucket is formatted through StorageBucket.ToString, so a bucket with a null name
        /// leaves a blank name in the message.
        /// </summary>
        public static StorageException BucketNotFound(Exception exception, StorageBucket bucket)
        {
            return new StorageException($"Bucket {bucket} does not exists.", StorageExceptionCode.BucketNotFound, exception);
        }

        /// <summary>
        /// StorageLocation.ToString ends with a newline, so this message contains a line break
        /// after the location.
        /// </summary>
        public static StorageException LocationNotFound(Exception exception, StorageLocation location)
        {
            return new StorageException($"Location {location} does not exists.", StorageExceptionCode.LocationNotFound, exception);
        }

        /// <summary>
        /// Only a bucket can be passed, so the invalid name shown is always a bucket name.
        /// </summary>
        public static StorageException InvalidResourceName(Exception exception, StorageBucket bucket)
        {
            return new StorageException($"Invalid name '{bucket}'.", StorageExceptionCode.InvalidResourceName, exception);
        }
    }
}
