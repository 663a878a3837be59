/*
 * Generates a pair of GUIDs that are returned as authentication data.
 */
using System;

namespace UiPath.TestManager.Provisioner.Cli.Services.Interfaces
{
    public interface ITaskCaptureService
    {
        (Guid guid1, Guid guid2) GenerateAuthData();
    }
}
