/*
 * Holds the identity details that JwtTokenParser.ParseToken reads from a JWT. The parser sets only
 * the email, verification flag, uid, sub and names, so the other properties keep their defaults.
 */
using System.Collections.Generic;

namespace UiPath.Platform.Service.CISJwtTokenParser
{
    /// <summary>
    /// Wraps the relevant details carried in a Jwt token.
    /// </summary>
    public class JwtToken
    {
        public string FirstName {get; set;}

        public string LastName {get; set;}

        public string EmailId {get; set;}

        /// <summary>
        /// False when the email_verified claim is missing or is not a Boolean string, unless the
        /// token is parsed on the AAD path, which forces it to true.
        /// </summary>
        public bool IsEmailVerified {get; set;}

        public string Tid {get; set;}

        /// <summary>
        /// User ID claim ("uid") present in the token.
        /// </summary>
        public string Uid {get; set;}

        /// <summary>
        /// User ID claim ("sub") present in the token.
        /// </summary>
        public string Sub {get; set;}

        public string Nonce {get; set;}

        public string Oid {get; set;}

        public string UniqueName {get; set;}

        public string Aud {get; set;}

        public string Azp {get; set;}

        public string Country {get; set;}

        public string PreferredUserName {get; set;}

        public List<string> Applications {get; set;}

        public Dictionary<object, object> UserMetaData {get; set;}
    }
}
