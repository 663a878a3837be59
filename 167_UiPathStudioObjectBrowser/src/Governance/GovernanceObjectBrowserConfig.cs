using UiPath.Studio.Governance.Models;
using UiPath.Studio.Governance.Services;

namespace UiPath.Studio.ObjectBrowser.Governance
{
    /// <summary>
    /// Governance settings of the object browser category: a value property over the governed parameter that
    /// holds it (whether edits are allowed).
    /// </summary>
    [GovernanceCategory("ObjectBrowser")]
    public class GovernanceObjectBrowserConfig : GovernanceCategoryConfig
    {
        public const string CurrentVersion = "1.0";

        public GovernanceObjectBrowserConfig()
        {
            Metadata = new ConfigMetadata(CurrentVersion);
            SendUiDescriptorsParam = new GovernedParameter<bool?>();
        }

        public bool? SendUiDescriptors
        {
            get => SendUiDescriptorsParam.Value;
            set => SendUiDescriptorsParam.Value = value;
        }

        public GovernedParameter<bool?> SendUiDescriptorsParam { get; set; }
    }
}
