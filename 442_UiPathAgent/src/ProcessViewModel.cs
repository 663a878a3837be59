/*
 * Presents a process and its installation state to the view. The state picks an action label, an
 * image name and whether the process can start. Only NeedsUpdate, Downloading and UpToDate have
 * entries, so ActionName and ActionImageRes throw KeyNotFoundException for any other state.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using UiPath.Service.Api;

namespace UiPath.Agent
{
    /// <summary>
    /// View model for the process data
    /// </summary>
    public class ProcessViewModel
    {
        public ProcessData Process { get; }
        public ProcessInstallationState State { get; }

        /// <summary>
        /// The labels are resource strings, read each time a view model is created.
        /// </summary>
        private readonly IDictionary<ProcessInstallationState, string> _actionNames =
            new Dictionary<ProcessInstallationState, string>
            {
                {ProcessInstallationState.NeedsUpdate, Properties.Resources.AvailableProcessViewModel_ActionName_Update},
                {ProcessInstallationState.Downloading, Properties.Resources.AvailableProcessViewModel_ActionName_Installing},
                {ProcessInstallationState.UpToDate, Properties.Resources.AvailableProcessViewModel_ActionName_Start}
            };

        private readonly IDictionary<ProcessInstallationState, string> _actionImages =
            new Dictionary<ProcessInstallationState, string>
            {
                {ProcessInstallationState.NeedsUpdate, "Download_Icon"},
                {ProcessInstallationState.Downloading, "Downloading_Icon"},
                {ProcessInstallationState.UpToDate, "Run_Icon"}
            };

        /// <summary>
        /// Copies the process data and state once; the view model does not follow later state
        /// changes.
        /// </summary>
        public ProcessViewModel(LocalProcessInformation process)
        {
            Process = process.Process;
            State = process.InstallationState;
        }

        public string ActionName => _actionNames[State];

        public string ActionImageRes => _actionImages[State];

        /// <summary>
        /// False only for UpToDate, the one state in which CanStart is true.
        /// </summary>
        public bool ActionAlwaysVisible => State != ProcessInstallationState.UpToDate;

        public bool CanStart => State == ProcessInstallationState.UpToDate;

        public string Name => Process.Name;

        public string Key => Process.Key;

        public override string ToString()
        {
            return Process.Name;
        }
    }
}
