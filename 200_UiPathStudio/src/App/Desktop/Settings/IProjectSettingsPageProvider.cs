using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.App.Desktop.Settings
{
    /// <summary>A page of the project's settings.</summary>
    public interface ISettingsPageViewModel
    {
        /// <summary>Validates the page's values and stores them.</summary>
        Task Apply();
    }

    /// <summary>Gives the pages that a part adds to the project settings; registered with the project service.</summary>
    public interface IProjectSettingsPageProvider
    {
        /// <summary>The pages; null while no project is open.</summary>
        IReadOnlyCollection<ISettingsPageViewModel> GetPages();
    }
}
