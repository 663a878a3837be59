namespace UiPath.TestManagementHub.Common.Database;

/// <summary>
/// Names that migrations are tagged with.
/// </summary>
public static class CustomTokenGenerator
{
    /// <summary>
    /// The stages a migration runs in.
    /// </summary>
    public static class StageTag
    {
        public const string Development = "Development";
        public const string Staging = "Staging";
        public const string Production = "Production";
    }
}
