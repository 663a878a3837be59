namespace UiPath.Studio.TMHApi.Models
{
    /// <summary>
    /// The signed-in test manager user
    /// </summary>
    public sealed class User
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
