using System;

namespace UiPath.Storage.Client
{
    public sealed class StorageBlobProperties
    {
        /// <summary>
        /// Whether the object exists. The other properties are nullable, so they can be left unset.
        /// </summary>
        public bool Exists { get; set; }

        /// <summary>
        /// Content type of the object.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Size of the data behind the file object.
        /// </summary>
        public long? Length { get; set; }

        /// <summary>
        /// When the object was created.
        /// </summary>
        public DateTime? CreatedOn { get; set; }

        /// <summary>
        /// Last time the object has been modified.
        /// </summary>
        public DateTime? LastModified { get; set; }
    }
}
