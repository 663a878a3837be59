using System;

namespace UiPath.Orchestrator.Analytics.Core.Sisense;

public class SisenseApiHelper
{
    /// <summary>
    /// Every path ends with a slash so that a later resolution, such as WithId, appends a segment
    /// instead of replacing the last one.
    /// </summary>
    private const string UsersPath = $"{Api.V1}users/";
    private const string UsersV09Path = $"{Api.V09}users/";
    private const string GroupsPath = $"{Api.V1}groups/";
    private const string GroupsV09Path = $"{Api.V09}groups/";
    private const string DatasetsPath = $"{Api.V1}datasets/";
    private const string ConnectionPath = $"{Api.V1}connection/";
    private const string LiveConnectionPath = $"{Api.V1}live_connectors/";
    private const string RolesPath = Api.V09 + "roles/";
    private const string EcmPath = $"{Api.V2}ecm/";
    private const string ElasticubesPath = $"{Api.V1}elasticubes/";
    private const string LoginPath = $"{Api.V1}authentication/login/";
    private const string ServerPath = "api/elasticubes/servers/";
    private const string SettingsPath = $"{Api.V1}settings/sso/";

    private readonly Uri _baseUri;

    public SisenseApiHelper(string baseAddress)
    {
        // Null or empty addresses are rejected here, while a non-absolute string makes the Uri
        // constructor throw UriFormatException.
        if (string.IsNullOrEmpty(baseAddress))
        {
            throw new ArgumentException("SiSense base address was not configured");
        }

        _baseUri = new Uri(baseAddress);
    }

    private SisenseApiHelper(Uri uri) => _baseUri = uri;

    public Uri Users => new(_baseUri, UsersPath);

    public Uri UsersV09 => new(_baseUri, UsersV09Path);

    public Uri Ecm => new(_baseUri, EcmPath);

    public Uri Groups => new(_baseUri, GroupsPath);

    public Uri GroupsV09 => new(_baseUri, GroupsV09Path);

    public Uri Login => new(_baseUri, LoginPath);

    public Uri Datasets => new(_baseUri, DatasetsPath);

    public Uri Connection => new(_baseUri, ConnectionPath);

    public Uri LiveConnection => new(_baseUri, LiveConnectionPath);

    public Uri Roles => new(_baseUri, RolesPath);

    public Uri Elasticubes => new(_baseUri, ElasticubesPath);

    public Uri Settings => new(_baseUri, SettingsPath);

    public Uri Servers => new(_baseUri, ServerPath);

    public Uri ToUri() => _baseUri;

    private static class Api
    {
        public const string V1 = "api/v1/";
        public const string V2 = "api/v2/";
        /// <summary>
        /// The 0.9 API has no version segment, so its paths sit directly under api/.
        /// </summary>
        public const string V09 = "api/";
    }
}
