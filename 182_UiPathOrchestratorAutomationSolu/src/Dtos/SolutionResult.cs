/*
 * Outcome of a solution install or uninstall, created only through static factories that each fix
 * the status. The public properties are read-only outside the class. The service type is always
 * the same constant string.
 */
using System;
using UiPath.Orchestrator.Core.Exceptions;

namespace UiPath.Orchestrator.AutomationSolutions.Dtos
{
	public class SolutionResult
	{
		/// <summary>
		/// The constructor is private, so a status can only be combined with the fields its factory
		/// supplies.
		/// </summary>
		private SolutionResult(Guid deploymentId, string version, SolutionStatus status, Guid path, LocalizableMessage[] messages)
		{
			DeploymentId = deploymentId;
			Version = version;
			ServiceType = "orchestrator.uipath.com";
			Status = status;
			ServiceMessages = messages;
			Path = path;
		}

		public Guid DeploymentId { get; }
		public string Version { get; }
		public string ServiceType { get; }
		public SolutionStatus Status { get; }
		public Guid Path { get; }

		public LocalizableMessage[] ServiceMessages { get; private set; }

		public static SolutionResult Installing(Guid deploymentId, string version, Guid path)
			=> new(deploymentId, version, SolutionStatus.Installing, path, Array.Empty<LocalizableMessage>());

		public static SolutionResult Installed(Guid deploymentId, string version, Guid path)
			=> new(deploymentId, version, SolutionStatus.Installed, path, Array.Empty<LocalizableMessage>());

		/// <summary>
		/// Uninstalling and UninstallError leave Version null. UninstallError passes the caller's
		/// errors array through as given, while the other factories use an empty array.
		/// </summary>
		public static SolutionResult Uninstalling(Guid deploymentId, Guid path)
			=> new(deploymentId, null, SolutionStatus.Uninstalling, path, Array.Empty<LocalizableMessage>());

		public static SolutionResult UninstallError(Guid deploymentId, Guid path, LocalizableMessage[] errors)
			=> new(deploymentId, null, SolutionStatus.UninstallError, path, errors);

		/// <summary>
		/// Uninstalled carries a version but no path. Path is set to Guid.Empty, unlike the other
		/// factories, which take one.
		/// </summary>
		public static SolutionResult Uninstalled(Guid deploymentId, string version)
			=> new(deploymentId, version, SolutionStatus.Uninstalled, Guid.Empty, Array.Empty<LocalizableMessage>());
	}
}
