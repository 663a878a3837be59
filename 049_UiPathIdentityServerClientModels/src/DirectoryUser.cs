/*
 * Extends DirectoryEntity with person profile fields, each a nullable string mapped by
 * Newtonsoft.Json to a camelCase property name. The parameterized constructor passes the five
 * shared fields to the base constructor and stores the other six itself. Every parameter defaults
 * to null, so callers can name only the fields they have.
 */
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    [JsonObject("DirectoryUser")]
    public class DirectoryUser: DirectoryEntity
    {
        /// <summary>
        /// Initializes a new instance of the DirectoryUser class.
        /// </summary>
        public DirectoryUser() { }

        /// <summary>
        /// Initializes a new instance of the DirectoryUser class.
        /// </summary>
        public DirectoryUser(string displayName = default(string), string source = default(string), string identifier = default(string), string name = default(string), string email = default(string), string firstName = default(string), string lastName = default(string), string jobTitle = default(string), string companyName = default(string), string city = default(string), string department = default(string))
            : base(displayName, source, identifier, name, email)
        {
            // The base constructor has already run with displayName, source, identifier, name and
            // email. An argument that was left out leaves its property null.
            FirstName = firstName;
            LastName = lastName;
            JobTitle = jobTitle;
            CompanyName = companyName;
            City = city;
            Department = department;
        }

        /// <summary>
        /// The PropertyName strings are the JSON names. Renaming a C# property leaves the JSON
        /// unchanged, but editing a PropertyName changes what is written and read.
        /// </summary>
        [JsonProperty(PropertyName = "firstName")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "lastName")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "jobTitle")]
        public string JobTitle { get; set; }

        [JsonProperty(PropertyName = "companyName")]
        public string CompanyName { get; set; }

        [JsonProperty(PropertyName = "city")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "department")]
        public string Department { get; set; }

    }
}
