/*
 * Design-time base view model that adds a ContinueOnError boolean input argument on top of the
 * design properties base.
 */
using System.Activities.DesignViewModels;
using System.Diagnostics.CodeAnalysis;
using UiPath.Activities.System;

namespace UiPath.Core.Activities
{
    [ExcludeFromCodeCoverage]
    internal class TaskAsyncCodeActivityViewModel : DesignPropertiesViewModel
    {
        /// <summary>
        /// Created empty here so that subclasses can set its properties without a null check.
        /// </summary>
        public DesignInArgument<bool> ContinueOnError { get; set; } = new ();

        protected TaskAsyncCodeActivityViewModel()
        {
        }

        public TaskAsyncCodeActivityViewModel(IDesignServices services) : base(services)
        {
        }
    }
}
