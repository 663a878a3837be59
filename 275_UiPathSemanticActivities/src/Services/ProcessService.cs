using System.Diagnostics;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services;

internal class ProcessService : IProcessService
{
    public void OpenFile(string filePath)
    {
        using var _ = Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
    }

    public void LaunchProcess(string path, string arguments)
    {
        using var _ = Process.Start(new ProcessStartInfo(path, arguments ?? string.Empty) { UseShellExecute = true });
    }
}
