using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// The packages the program may use: all of them when it runs on its own, and only those whose assemblies the
/// integration hands over (by file name) when it runs integrated. Nothing is enabled before either call.
/// </summary>
internal class ExternalPackagesService : IExternalPackagesService
{
    private const string ExcelAssembly = "UiPath.Excel.Activities.API.dll";
    private const string WordAssembly = "UiPath.Word.Activities.API.dll";
    private const string PowerPointAssembly = "UiPath.Presentations.Activities.API.dll";
    private const string RobotClientAssembly = "UiPath.Robot.Api.dll";
    private const string OidcClientAssembly = "IdentityModel.OidcClient.dll";
    private const string DriverExtensionsAssembly = "UiPath.DriverExtensions.Loader.dll";

    private Func<string, bool> _isEnabled = _ => false;

    public bool IsExcelAvailable => _isEnabled(ExcelAssembly);

    public bool IsWordAvailable => _isEnabled(WordAssembly);

    public bool IsPowerPointAvailable => _isEnabled(PowerPointAssembly);

    public bool IsRobotClientAvailable => _isEnabled(RobotClientAssembly);

    public bool IsOidcClientAvailable => _isEnabled(OidcClientAssembly);

    public bool IsDriverExtensionsAvailable => _isEnabled(DriverExtensionsAssembly);

    public void Initialize(string[] assemblyPaths)
    {
        var names = new HashSet<string>((assemblyPaths ?? []).Select(Path.GetFileName), StringComparer.OrdinalIgnoreCase);
        _isEnabled = names.Contains;
    }

    public void EnableAll() => _isEnabled = _ => true;
}
