/*
 * Creates task capture auth data as two fresh random Guids. The TaskCapture migration uses the
 * first as the application id and the second as the key.
 */
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

namespace UiPath.TestManager.Provisioner.Cli.Services;

public class TaskCaptureService : ITaskCaptureService
{
    public (Guid, Guid) GenerateAuthData()
    {
        return (Guid.NewGuid(), Guid.NewGuid());
    }
}
