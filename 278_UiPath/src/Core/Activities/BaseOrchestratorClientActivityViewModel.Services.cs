using System.Activities.DesignViewModels;
using UiPath.Activities.Api.Base;

namespace UiPath.Core.Activities
{
    internal partial class BaseOrchestratorClientActivityViewModel
    {
        /// <summary>The server calls go with the designer's access provider, taken from its services.</summary>
        public BaseOrchestratorClientActivityViewModel(IDesignServices services) : base(services)
        {
            _tokenProvider = services?.GetService<IAccessProvider>();
        }

        protected BaseOrchestratorClientActivityViewModel() : this(null)
        {
        }
    }
}
