using System;
using System.Threading.Tasks;
using UiPath.Service.Api;
using UiPath.Studio.App.License;

namespace UiPath.Studio.Shell.Licensing
{
    public interface ILicenseOrchestratorService
    {
        /// <summary>
        /// License state accessor
        /// </summary>
        ILicenseOrchestratorServiceState State { get; }

        /// <summary>
        /// Main entry point for license acquiring.
        /// </summary>
        /// <param name="forceRefresh">set this to true if you want to disregard the expiration date and get a new license regardless</param>
        /// <returns>an awaitable Task</returns>
        Task<bool> Acquire(bool forceRefresh = false);
    }

    public interface ILicenseOrchestratorServiceState
    {
        /// <summary>
        /// Holds the license state. It is true if we have a valid and present license in-memory!  
        /// </summary>
        bool IsLicensed { get; }

        /// <summary>
        /// Flag that holds the last license acquire mode. True - offline licensing used. 
        /// </summary>
        bool? IsOffline { get; }

        /// <summary>
        /// Will be true if the connection to orchestrator was successful false otherwise.
        /// </summary>
        bool HasOrchestratorConnection { get; }

        /// <summary>
        /// Type of robot acquired by the service or desired by the user
        /// </summary>
        RobotType? RobotType { get; }

        /// <summary>
        /// The last error message if State is invalid.
        /// </summary>
        string LastErrorMessage { get; }

        /// <summary>
        /// Holds the edition
        /// </summary>
        Edition Edition { get; }

        /// <summary>
        /// Is the external license required or not
        /// </summary>
        bool ExternalLicenseRequired { get; }

        /// <summary>
        /// Informs the user that Studio is trying to get external license without authentication but it's required.
        /// </summary>
        bool UnattendedSignInRequired { get; set; }

        /// <summary>
        /// Orchestrator license agent output code
        /// </summary>
        OrchestratorLicenseErrorCode? LicenseErrorCode { get; set; }
    }

    /// <summary>
    /// The numeric values are the codes reported by the license agent, so they must not be
    /// renumbered.
    /// </summary>
    public enum OrchestratorLicenseErrorCode
    {
        /// <summary>
        /// Unknown is the default when a code is not recognized.
        /// </summary>
        Unknown = 0,
        InvalidRequest = 1000,
        InvalidLicenseKey = 1203,
        InvalidLoginMethod = 1415
    }
}
