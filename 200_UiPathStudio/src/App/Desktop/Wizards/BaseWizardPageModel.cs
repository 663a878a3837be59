using UiPath.Studio.App.Validation;

namespace UiPath.Studio.App.Desktop.Wizards
{
    /// <summary>
    /// One page of a wizard: its title, the title shown in the wizard's side bar, and whether its
    /// input lets the wizard go on.
    /// </summary>
    public interface IWizardPageModel
    {
        string Title { get; }

        string SideBarTitle { get; }
    }

    public abstract class BaseWizardPageModel : NotifyDataErrorInfoImpl, IWizardPageModel
    {
        private string _title;
        private string _sideBarTitle;
        private string _description;
        private string _sideBarDescription;

        public string Title
        {
            get => _title;
            set => SetIfChanged(value, ref _title);
        }

        public string SideBarTitle
        {
            get => _sideBarTitle;
            set => SetIfChanged(value, ref _sideBarTitle);
        }

        /// <summary>The text under the page's title (null: none).</summary>
        public string Description
        {
            get => _description;
            set => SetIfChanged(value, ref _description);
        }

        /// <summary>The text under the page's title in the side bar (null: none).</summary>
        public string SideBarDescription
        {
            get => _sideBarDescription;
            set => SetIfChanged(value, ref _sideBarDescription);
        }
    }
}
