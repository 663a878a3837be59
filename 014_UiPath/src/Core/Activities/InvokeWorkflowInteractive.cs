using System.ComponentModel;
using System.Activities;
using UiPath.Shared;
using UiPath.Models;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Always runs out of process as a LocalService job, passing the session and screen options
    /// below.
    /// </summary>
    public class InvokeWorkflowInteractive : InvokeWorkflowFile
    {
        #region Properties

        /// <summary>
        /// Keep the session connected after the workflow ends
        /// </summary>
        [Category("Input")]
        public bool KeepSessionConnected { get; set; }

        /// <summary>
        /// Login to console session instead of RDP session
        /// </summary>
        [Category("Input")]
        public bool LoginToConsole { get; set; }


        #region Resolution parameters

        /// <summary>
        /// The resolution width for the user session
        /// </summary>
        [Category("Screen Resolution")]
        public int Width { get; set; }

        /// <summary>
        /// The resolution height for the user session
        /// </summary>
        [Category("Screen Resolution")]
        public int Height { get; set; }

        /// <summary>
        /// The resolution depth for the user session
        /// </summary>
        [Category("Screen Resolution")]
        public int Depth { get; set; }

        #endregion
        #endregion

        #region Constructors

        public InvokeWorkflowInteractive()
        {
            // By default the session stays connected after the run, and the job is isolated.
            KeepSessionConnected = true;
            UnSafe = true;
        }

        #endregion

        /// <summary>
        /// Options are keyed by ExecSetting names. Zero width, height or depth are passed through
        /// unchanged.
        /// </summary>
        protected override void SetSessionInfo(JobModel job)
        {
            job.ExecutionSettings = new SettingsDictionary
            {
                { ExecSetting.KeepSessionConnected.ToString(), KeepSessionConnected },
                { ExecSetting.LoginToConsole.ToString(), LoginToConsole },
                { ExecSetting.ResolutionWidth.ToString(), Width },
                { ExecSetting.ResolutionHeight.ToString(), Height },
                { ExecSetting.ResolutionDepth.ToString(), Depth },
            };
        }
    }
}
