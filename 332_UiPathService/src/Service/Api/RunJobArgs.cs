using UiPath.Models;

namespace UiPath.Service.Api
{
    /// <summary>A job that a client process (the designer) asks the robot to run.</summary>
    public class RunJobArgs : ClientProcessMessage
    {
        public JobModel JobModel { get; set; }

        /// <summary>The designer asks for the run.</summary>
        public bool FromStudio { get; set; }

        /// <summary>The password of the user that the job runs as, where it asks for one.</summary>
        public string Password { get; set; }
    }
}
