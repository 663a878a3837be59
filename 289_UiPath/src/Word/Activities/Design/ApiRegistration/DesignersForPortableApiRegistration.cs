/*
 * Records whether the current Studio project targets the Portable framework and exposes the answer
 * as ShowDesignersForPortable. The check runs only when the host API offers both
 * ProjectPropertiesV2 and StudioDesignSettingsV2.
 */
using UiPath.Studio.Activities.Api;

namespace UiPath.Word.Activities.Design.ApiRegistration
{
    internal class DesignersForPortableApiRegistration : ApiRegistrationBase
    {
        #region Properties
        private const string PortableTargetFramework = "Portable";

        /// <summary>
        /// Stays false when registration is skipped.
        /// </summary>
        public bool ShowDesignersForPortable { get; private set; }

        #endregion

        #region Public Methods

        public override bool CanPerformRegistration(IWorkflowDesignApi api) => api != null && api.HasFeature(Studio.Activities.Api.Features.V18.ProjectPropertiesV2) && api.HasFeature(Studio.Activities.Api.Features.V18.StudioDesignSettingsV2);

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            var targetFramework = api.ProjectPropertiesService.GetTargetFramework();
            // String equality is ordinal and case-sensitive. Only the exact text "Portable" sets
            // true, and "portable" or any other value gives false.
            ShowDesignersForPortable = targetFramework == PortableTargetFramework;
        }

        #endregion
    }
}
