namespace UiPath.Driver.Shared.Logger;

using System;

/// <summary>
/// Both the constructor and Dispose have empty bodies, so a scope records nothing.
/// </summary>
internal class LogScope : IDisposable
{
    public LogScope(string scope, bool enablePerformance = false)
    {
    }

    public void Dispose()
    {
    }
}
