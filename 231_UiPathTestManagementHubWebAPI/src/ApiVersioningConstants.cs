using Asp.Versioning;

namespace UiPath.TestManagementHub.WebAPI
{
    /// <summary>
    /// The API version that requests without a version segment, and controllers without a version
    /// attribute, are served as.
    /// </summary>
    public static class ApiVersioningConstants
    {
        public static readonly ApiVersion ApiVersionDefault = new ApiVersion(1, 0);
    }
}
