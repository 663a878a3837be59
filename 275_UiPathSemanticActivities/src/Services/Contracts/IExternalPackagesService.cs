namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Tells which office activity packages the host has installed; the office integrations work only
/// with theirs.
/// </summary>
internal interface IExternalPackagesService
{
    bool IsExcelAvailable { get; }

    bool IsWordAvailable { get; }

    bool IsPowerPointAvailable { get; }

    /// <summary>The robot's client and the OIDC sign-in client, which a standalone host signs in through.</summary>
    bool IsRobotClientAvailable { get; }

    bool IsOidcClientAvailable { get; }

    /// <summary>The driver extensions (browser and remote desktop extensions that the program installs).</summary>
    bool IsDriverExtensionsAvailable { get; }

    /// <summary>Enables only the packages whose assemblies the host was handed (their paths).</summary>
    void Initialize(string[] assemblyPaths);

    /// <summary>Enables every package.</summary>
    void EnableAll();
}
