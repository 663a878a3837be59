using UiPath.Studio.App.Desktop.MVVM.Commands;

namespace UiPath.Studio.Governance.ViewModels
{
    /// <summary>
    /// The governance status shown to the user and its export commands.
    /// </summary>
    public interface IGovernanceViewModel
    {
        string GovernanceName { get; }

        string GovernanceTooltip { get; }

        bool IsRoboticsOpsEnabled { get; }

        Command OpenGovernanceHelpCommand { get; }

        TaskCommand GenerateGovernanceCommand { get; }

        TaskCommand GenerateRoboticOpsPolicyCommand { get; }
    }
}
