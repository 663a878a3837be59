/*
 * Describes a storage bucket as a JSON-mapped object: its name, GUID identifier, storage provider
 * settings, options, credential store reference, password and numeric Id. Only the name and
 * identifier are required constructor arguments, and every other field defaults to null. Lists of
 * buckets arrive inside ODataValueIEnumerableBucketDto under its value property.
 */
using System;



using Newtonsoft.Json;



namespace UiPath.DocumentUnderstanding.Persistence
{

    public class BucketDto
    {
        /// <summary>
        /// Initializes a new instance of the BucketDto class.
        /// </summary>
        public BucketDto() { }

        /// <summary>
        /// Initializes a new instance of the BucketDto class.
        /// </summary>
        public BucketDto(string name, Guid identifier, string description = default(string), string storageProvider = default(string), string storageParameters = default(string), string storageContainer = default(string), BucketDtoOptions? options = default(BucketDtoOptions?), long? credentialStoreId = default(long?), string password = default(string), long? id = default(long?))
        {
            // Each parameter is assigned unchecked, so a null name is kept as passed.
            Name = name;
            Description = description;
            Identifier = identifier;
            StorageProvider = storageProvider;
            StorageParameters = storageParameters;
            StorageContainer = storageContainer;
            Options = options;
            CredentialStoreId = credentialStoreId;
            Password = password;
            Id = id;
        }
        
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        
        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }
        
        /// <summary>
        /// Identifier is a non-nullable Guid, unlike the numeric Id, so it always holds a value.
        /// </summary>
        [JsonProperty(PropertyName = "Identifier")]
        public Guid Identifier { get; set; }
        
        [JsonProperty(PropertyName = "StorageProvider")]
        public string StorageProvider { get; set; }
        
        [JsonProperty(PropertyName = "StorageParameters")]
        public string StorageParameters { get; set; }
        
        [JsonProperty(PropertyName = "StorageContainer")]
        public string StorageContainer { get; set; }
        
        /// <summary>
        /// Options uses the nullable BucketDtoOptions type, so it can stay unset.
        /// </summary>
        [JsonProperty(PropertyName = "Options")]
        public BucketDtoOptions? Options { get; set; }
        
        [JsonProperty(PropertyName = "CredentialStoreId")]
        public long? CredentialStoreId { get; set; }
        
        [JsonProperty(PropertyName = "Password")]
        public string Password { get; set; }
        
        /// <summary>
        /// Id is nullable and stays null when the JSON omits it.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public long? Id { get; set; }
    }
}
