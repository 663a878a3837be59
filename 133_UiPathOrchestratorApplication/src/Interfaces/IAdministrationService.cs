/*
 * Contract for reloading service configuration, reporting a boolean result per string key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Application.Interfaces;

public interface IAdministrationService
{
    Task<Dictionary<string, bool>> ReloadServicesConfigurationAsync();
}
