namespace UiPath.RemoteAgent.Packager.Services;

// The packager mode's registrations that no class of this program resolves (the packing program's
// start options and its local storage belong to the later agent's hub client, which is not here).

public interface IStartOptionsBuilder
{
}

public class StartOptionsBuilder : IStartOptionsBuilder
{
}

public interface ILocalStorageService
{
}

public class LocalStorageService : ILocalStorageService
{
}
