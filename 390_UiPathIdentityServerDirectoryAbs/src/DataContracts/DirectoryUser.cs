/*
 * A directory user with profile fields, an active flag and an external id. Its object type is
 * fixed as "DirectoryUser", and its display name is computed rather than stored.
 */
using System;

namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    public sealed class DirectoryUser : DirectoryEntity
    {
        public override string ObjectType => "DirectoryUser";

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string JobTitle { get; set; }

        public string Department { get; set; }

        public string City { get; set; }

        public string CompanyName { get; set; }

        public bool IsActive { get; set; }

        public string ExternalId { get; set; }

        public override string DisplayName
        {
            get
            {
                // C# turns a null part into empty text, so FirstName "Ann" with a null LastName
                // gives "Ann". If both are null or empty, only a space is left, and the code falls
                // back to Name.
                var displayName = (FirstName + " " + LastName).Trim();
                if (!string.IsNullOrWhiteSpace(displayName))
                {
                    return displayName;
                }

                return Name;
            }
            // Assignments are discarded, so setting DisplayName never changes what the getter
            // returns.
            set
            {
                //do nothing
            }
        }
    }
}
