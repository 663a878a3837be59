/*
 * User name data; GetUserData maps it, and EnsureAuthentication treats non-null as authenticated.
 */
namespace UiPath.Studio.TMHApi.V1.DataContracts
{
    using Newtonsoft.Json;

    [System.Obsolete("Will be removed in 21.4.")]
    internal class UserResponse
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
