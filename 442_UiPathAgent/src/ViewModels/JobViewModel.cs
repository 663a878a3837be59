/*
 * Wraps one job status change event for display: it exposes the job, process, status and settings
 * carried by that event, and derives from them which of the pause, resume and stop controls should
 * show.
 */
using System.Windows;
using UiPath.Models;
using UiPath.Service.Api;

namespace UiPath.Agent.ViewModels
{
    public class JobViewModel
    {
        private JobStatusChangedEventArgs _statusEventArgs;

        public JobData Job => _statusEventArgs.Job;

        public ProcessData? Process => Job.Process;

        public JobStatus Status => _statusEventArgs.Status;

        /// <summary>
        /// False when the event carries no project settings.
        /// </summary>
        public bool Pausable => _statusEventArgs.ProjectSettings?.Pausable ?? false;
        
        public ForegroundStatus ForegroundStatus => _statusEventArgs.ForegroundStatus;

        public JobViewModel(JobStatusChangedEventArgs statusEventArgs)
        {
            _statusEventArgs = statusEventArgs;
        }

        public string DisplayName => Job.DisplayName;
         
        public string Version => Process?.Version ?? string.Empty;

        public string StatusText => _statusEventArgs.StatusText;

        public bool IsPauseVisible => Status == JobStatus.Running && Pausable;
        public bool IsResumeVisible => Status == JobStatus.Paused;
        /// <summary>
        /// Stop shows in every status except Stopping, while pause needs a running job whose
        /// settings allow it.
        /// </summary>
        public bool IsStopVisible => Status != JobStatus.Stopping;
    }
}
