/*
 * Carries the settings for starting a form as a plain property bag with no behavior of its own;
 * most value settings are nullable, so an unset option stays distinguishable from an explicit
 * false or zero.
 */
namespace UiPath.Form
{
    public class StartFormActivityArgs
    {
        public string CreateFormId { get; set; }
        public string FormTheme { get; set; }
        public string LocalCssPath { get; set; }

        public int? FormHeight { get; set; }

        public int? FormWidth { get; set; }

        public string FormTitle { get; set; }

        public string FormSchema { get; set; }

        public bool? IsReadOnly { get; set; }
        public bool? RunInIsolatedMode { get; set; }

        /// <summary>
        /// Unlike the other numeric settings, this one is not nullable, so an unset value reads as
        /// 0.
        /// </summary>
        public int TimeoutInSeconds { get; set; }

        public bool? DisableMaximizeButton { get; set; }

        public bool? StartAsMinimized { get; set; }

        public bool? DisableMinimizeButton { get; set; }

        public int? WindowPositionTop { get; set; }

        public int? WindowPositionLeft { get; set; }
        public bool? DisableSanitize { get; set; }
        public string IconPath { get; set; }
    }
}
