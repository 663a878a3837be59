/*
 * Design-time view model for looping over the rows of a data table, exposing the loop variable
 * name as the required Item property.
 */
using System.Activities.ViewModels;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using UiPath.Activities.System.Properties;
using UiPath.Activities.System.Workflow.ViewModels;

namespace UiPath.Core.Activities
{
    [ExcludeFromCodeCoverage]
    internal class ForEachRowViewModel : ForEachBaseViewModel
    {
        [Required]
        public System.Activities.DesignViewModels.DesignInArgument<DataTable> DataTable { get; set; }

        [NotMappedProperty]
        [Required]
        public override System.Activities.DesignViewModels.DesignProperty<string> Item { get; set; }

        public ForEachRowViewModel(System.Activities.DesignViewModels.IDesignServices services)
            : base(services)
        {
        }

        protected override void InitializeModel()
        {
            base.InitializeModel();
            Item.DisplayName = UiPath_System_Activities.UiPath_Metadata_ForEach_Item_DisplayName;
            Item.IsPrincipal = true;
            // The name is read from the Body argument already on the model item; if any step of
            // that chain is missing, the default current-row variable name is used instead.
            Item.Value = (string)base.ModelItem.Properties["Body"]?.Value?.Properties["Argument"]?.Value?.Properties["Name"]?.Value?.GetCurrentValue() ?? ForEachRow.CurrentRowVariableName;
        }
    }
}
