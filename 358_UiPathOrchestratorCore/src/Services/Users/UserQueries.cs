namespace UiPath.Orchestrator.Core.Services.Users
{
    /// <summary>
    /// Include paths for user queries.
    /// </summary>
    public static class UserQueries
    {
        public static readonly string[] IncludeLogins = { nameof(Model.Authentication.UiUser.Logins) };
    }
}
