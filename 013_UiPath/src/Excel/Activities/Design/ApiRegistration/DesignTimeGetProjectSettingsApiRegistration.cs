using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    /// <summary>
    /// Reads the package's project settings at design time: hands the studio's settings service to the
    /// activities' settings reader, and gives the designers the Excel start options and the preview kind.
    /// </summary>
    internal class DesignTimeGetProjectSettingsApiRegistration : ApiRegistrationBase, IDesignTimePropertySettingsGetter
    {
        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return api?.Settings != null;
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            PropertySettings.DesignSettings = api.Settings;
        }

        /// <summary>The setting's value; the type's default when it isn't set (or there is no settings service).</summary>
        public T GetValue<T>(string keyName)
        {
            PropertySettings.TryGetDesignTimePropertyValue(keyName, out T value);
            return value;
        }

        public ExcelStartOptions GetExcelStartOptionsAtDesignTime()
        {
            return new ExcelStartOptions
            {
                StartMethod = GetValue<ExcelStartMethod>(ProjectSettingsApiRegistration.ExcelStartMethodKey),
                SecondsToWait = GetValue<int>(ProjectSettingsApiRegistration.ExcelStartTimeOutKey)
            };
        }

        public ExcelAutoCompleteOptions GetPreviewTypeOption()
        {
            return GetValue<ExcelAutoCompleteOptions>(ProjectSettingsApiRegistration.ExcelAutoCompleteTypeKey);
        }
    }
}
