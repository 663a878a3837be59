/*
 * Declares a job-arguments type that inherits everything from BaseSystemJobArgs and adds no
 * members.
 */
using UiPath.Orchestrator.Core.BackgroundJobs.System;

namespace UiPath.Orchestrator.DataProtection.AzureKeyVault;

public class AkvMigrationJobArgs : BaseSystemJobArgs
{
    /// <summary>
    /// Empty parameterless constructor; all initialisation comes from the base class.
    /// </summary>
    public AkvMigrationJobArgs()
    {
    }

}
