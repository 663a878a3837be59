/*
 * Design-time view model for listing jobs. After the base model setup, it numbers folder path,
 * filter, skip, top, timeout, continue-on-error and the result 1 to 7.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;

namespace UiPath.Core.Activities
{
    internal class GetJobsViewModel : 
        BaseOrchestratorClientActivityViewModel<IEnumerable<OrchestratorJob>>
    {
        public DesignInArgument<string> Filter { get; set; }

        public DesignInArgument<int> Top { get; set; }

        public DesignInArgument<int> Skip { get; set; }

        public DesignOutArgument<IEnumerable<OrchestratorJob>> Result { get; set; }

        protected override void InitializeModel()
        {
            base.InitializeModel();
            FolderPath.OrderIndex = 1;
            Filter.OrderIndex = 2;
            // Skip is shown before Top, although it is declared after it.
            Skip.OrderIndex = 3;
            Top.OrderIndex = 4;
            TimeoutMS.OrderIndex = 5;
            ContinueOnError.OrderIndex = 6;
            Result.OrderIndex = 7;
        }
    }
}
