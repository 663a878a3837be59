#nullable enable

using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Interfaces;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using UiPath.Activities.System.Orchestrator.Helpers;
using UiPath.Activities.System.Properties;
using UiPath.Core;
using UiPath.Orchestrator.Client.Models;
using UiPath.Robot.Activities.Api;
using UiPath.Shared.Activities;
using UiPath.Studio.Activities.Api;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Base view model for activities that use Orchestrator client to perform different actions
    /// </summary>
    /// <typeparam name="T">The activity type</typeparam>
    internal class BaseOrchestratorClientActivityViewModel<T> : BaseOrchestratorClientActivityViewModel
    {
        /// <summary>
        /// Generic variant that only forwards the services to the non-generic base; the type
        /// parameter is not used in the shown code.
        /// </summary>
        public BaseOrchestratorClientActivityViewModel(IDesignServices services) : base(services) { }
    }
}
