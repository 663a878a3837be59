/*
 * Registers RoboticsOpsService as the singleton IRoboticsOpsService, so every consumer shares its
 * cached policy content.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.Contracts;
using UiPath.Studio.Orchestrator.RoboticsOps.Services;

namespace UiPath.Studio.Orchestrator.RoboticsOps
{
    [ExcludeFromCodeCoverage]
    internal static class ServiceRegistry
    {
        public static void RegisterCore(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IRoboticsOpsService, RoboticsOpsService>(RegistrationType.Singleton);
        }
    }
}
