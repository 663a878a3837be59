namespace UiPath.IdentityServer.Directory.DataContracts
{
    /// <summary>
    /// For each user field, the key of the directory's extension attribute that overrides it
    /// (e.g. "urn:ietf:params:scim:schemas:extension:custom:2.0:User.dept"); null keeps the core field.
    /// </summary>
    public class DirectoryProvisioningAttributeMapper
    {
        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string DisplayName { get; set; }

        public string Department { get; set; }

        public string CompanyName { get; set; }

        public string City { get; set; }

        public string JobTitle { get; set; }
    }
}
