using System;
using System.Collections.Generic;

namespace UiPath.Platform.Service.CISJwtTokenParser
{
    /// <summary>
    /// The details that JwtTokenParser reads from a CIS access token.
    /// </summary>
    public class CISJwtToken
    {
        public string Issuer { get; set; }

        public string Subject { get; set; }

        public Guid PartitionId { get; set; }

        public bool IsPartitionAdmin { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public ISet<string> Scopes { get; set; }
    }
}
