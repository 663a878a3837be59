/*
 * Design-time view model for stopping a job. After the base model setup, it numbers folder path,
 * job, stop strategy, timeout and continue-on-error 1 to 5.
 */
using System.Activities.DesignViewModels;

namespace UiPath.Core.Activities
{

    internal class StopJobViewModel : 
        BaseOrchestratorClientActivityViewModel
    {
        public DesignInArgument<OrchestratorJob> Job { get; set; }

        public DesignInArgument<StopStrategy> Strategy { get; set; }

        protected override void InitializeModel()
        {
            base.InitializeModel();
            FolderPath.OrderIndex = 1;
            Job.OrderIndex = 2;
            Strategy.OrderIndex = 3;
            TimeoutMS.OrderIndex = 4;
            ContinueOnError.OrderIndex = 5;
        }
    }
}
