using System;
using System.Collections.Generic;
using System.Activities;
using System.Diagnostics;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Design.ApiRegistration;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services.Helpers;
using UiPath.Shared.Activities.Design.Business;
using System.Activities.Presentation.Model;

namespace UiPath.Excel.Activities.Design.Services
{
    /// <summary>
    /// Design time UI automation service for Excel Activities.
    /// It's meant to indicate in the Excel worksheet the running provided workbook.
    /// </summary>
    public class ExcelDesignTimeUiAutomationProvider : IDesignTimeUiAutomationProvider
    {
        #region Fields

        private readonly IDesignTimeExcelWrapperFactory _designTimeExcelWrapperFactory;
        private readonly IDesignTimePropertySettingsGetter _designTimePropertySettingsGetter;

        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ExcelDesignTimeUiAutomationProvider()
        {
            _designTimeExcelWrapperFactory = DesignTimeExcelWrapperFactory.Instance;
            _designTimePropertySettingsGetter = StudioApiRegistry.GetApi<DesignTimeGetProjectSettingsApiRegistration>();
        }

        /// <summary>
        /// Constructor. Used for testing purposes.
        /// </summary>
        internal ExcelDesignTimeUiAutomationProvider(IDesignTimeExcelWrapperFactory designTimeExcelWrapperFactory,
                                                    IDesignTimePropertySettingsGetter designTimePropertySettingsGetter)
        {
            _designTimeExcelWrapperFactory = designTimeExcelWrapperFactory;
            _designTimePropertySettingsGetter = designTimePropertySettingsGetter;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the design time UI automation information for the Activity referenced by the model item provided.
        /// </summary>
        /// <param name="modelItem">The model item referencing the Activity for which the UI automation information is gathered.</param>
        /// <returns>The UI automation needed information</returns>
        public Dictionary<string, object> GetInfo(ModelItem modelItem)
        {
            if (modelItem == null)
            {
                // Null is rejected up front so the lookup dictionary is never built from a missing
                // model item.
                throw new ArgumentNullException("modelItem");
            }

            var returnInfo = new Dictionary<string, object>();
            // These keys are the input format ExtractWorkbookOptions reads the path from.
            var designTimeProperties = new Dictionary<string, object>
            {
                // The path of the excel file is used to directly "attach" to it
                { AutoCompleteService.ContextKeys.DataSource, modelItem.GetCurrentValue() },
                // It is used to expand the file path in case it is not valid or "project" has been changed
                { "StringExpanderFunction", SmartPathsHelperApiRegistration.DesignTimeExpanderFunction }
            };
            try
            {
                IDesignTimeExcelWrapper wrapper = null;
                // If no workbook path can be extracted, any open workbook is used instead of
                // failing.
                if (ExcelOptionsHelpers.ExtractWorkbookOptions(designTimeProperties, out SimpleWorkbookFileOptions workbookOptions, out _, true))
                {
                    returnInfo.Add("info", string.Format(Activities.Design.Properties.UiPath_Excel_Activities_Design.UiAutomationProvider_ExcelDocumentInfo, workbookOptions.FilePath));
                    wrapper = AttachToSpecificDocumentExcelWindow(workbookOptions);
                }
                else
                {
                    wrapper = _designTimeExcelWrapperFactory.AttachToAnyWorkbook();
                }

                if (wrapper != null)
                {
                    // Only the handle and process id are kept, so the wrapper is disposed right
                    // after reading them.
                    using (wrapper)
                    {
                        returnInfo.Add("hwnd", wrapper.WorkbookHwnd);
                        returnInfo.Add("pid", wrapper.Pid);
                    }
                }
                else
                {
                    returnInfo.Add("error", Activities.Design.Properties.UiPath_Excel_Activities_Design.UiAutomationProvider_FailedToAttachToExcel);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported through the "error" key, not thrown, so callers must check
                // for it; the inner message is appended when present.
                returnInfo.Add("error", string.Format(Activities.Design.Properties.UiPath_Excel_Activities_Design.UiAutomationProvider_IndicateInExcelFailed_Message, ex.Message + Environment.NewLine + Environment.NewLine + ex.InnerException?.Message));
            }

            return returnInfo;
        }
        #endregion

        #region Private methods

        private IDesignTimeExcelWrapper AttachToSpecificDocumentExcelWindow(SimpleWorkbookFileOptions workbookOptions)
        {
            try
            {
                // Attaches to an already opened document only, never creating a new one, and keeps
                // it visible for indicating.
                var arguments = new WorkbookArguments
                {
                    CreateNew = false,
                    Path = workbookOptions.FilePath,
                    Visible = true
                };
                return _designTimeExcelWrapperFactory.AutoCompleteAttachOnly(
                    arguments,
                    _designTimePropertySettingsGetter.GetExcelStartOptionsAtDesignTime());
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                // The original exception is kept as the inner exception, so GetInfo can show its
                // message too.
                throw new ExcelException(string.Format(Activities.Design.Properties.UiPath_Excel_Activities_Design.UiAutomationProvider_CannotAttachToDocument, workbookOptions.FilePath), ex);
            }
        }
        #endregion
    }
}
