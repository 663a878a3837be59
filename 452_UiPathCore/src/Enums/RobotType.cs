using System.ComponentModel.DataAnnotations;
using UiPath.Core.Resources;
namespace UiPath.Core.Enums
{
    /// <summary>
    /// Licensing role of a robot; Display names are shown in the UI.
    /// </summary>
    public enum RobotType
    {
        [Display(Name = "DevTest")]
        DevTest,
        [Display(Name = "Front Office")]
        FrontOffice,
        [Display(Name = "Back Office")]
        BackOffice,

        // The licence's names: front office robots are attended, back office ones unattended,
        // dev-test ones non-production; development robots are counted apart.
        Attended = FrontOffice,
        Unattended = BackOffice,
        NonProduction = DevTest,
        [Display(Name = "Development")]
        Development = 3
    }
    public enum StartStrategy
    {
        All, Specific, RobotCount
    }

    public enum StopStrategy
    {
        /// <summary>
        /// Starts at 1, so a default of 0 matches no strategy.
        /// </summary>
        SoftStop=1, Kill
    }
}
