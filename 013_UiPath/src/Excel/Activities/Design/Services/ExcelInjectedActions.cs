/*
 * Offers context-menu actions for an activity whose context holds workbook options. One action
 * opens the workbook, or its template, through a WorkbookService. A second opens the file's
 * folder, but only if the host supplied a folder-opening delegate. Each action wraps its work in
 * an unstarted Task that the consumer runs. The options are captured in the task closures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Design.Services.Helpers;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Services
{
    internal class ExcelInjectedActionsService : InjectedActionsService
    {
        private const string OpenFileLocationFuncKey = "OpenFileLocationFunc";

        private readonly WorkbookService _workbookService;

        /// <summary>
        /// Uses the Excel-backed service; the other constructor accepts any WorkbookService.
        /// </summary>
        public ExcelInjectedActionsService()
        {
            _workbookService = new ExcelWorkbookService();
        }

        public ExcelInjectedActionsService(WorkbookService workbookService)
        {
            _workbookService = workbookService;
        }

        /// <summary>
        /// An iterator, so the context is read only when the caller enumerates. Contexts without
        /// workbook options yield no actions.
        /// </summary>
        public override IEnumerable<InjectedAction> GetActions(Dictionary<string, object> context)
        {
            if (ExcelOptionsHelpers.TryExtractWorkbookOptions(context, out var workbookOptions, out var isTemplate, false))
            {
                // The Task is created cold; nothing opens until the host starts Execute. The label
                // depends on whether the options describe a template.
                yield return new ExcelInjectedAction(
                    isTemplate
                        ? UiPath_Excel_Activities_Design.OpenExcelTemplate
                        : UiPath_Excel_Activities_Design.Open,
                    "",
                    new Task(() =>
                        _workbookService.OpenWorkbook(
                            workbookOptions.FilePath,
                            workbookOptions.EditPassword,
                            workbookOptions.Password)));

                // Requires the value to be exactly an Action<string>; any other type under this
                // key is ignored.
                if (context.ContainsKey(OpenFileLocationFuncKey)
                    && context[OpenFileLocationFuncKey] is Action<string> openFileLocation)
                {
                    yield return new ExcelInjectedAction(
                        UiPath_Excel_Activities_Design.OpenFileLocation,
                        null,
                        new Task(() => openFileLocation(Path.GetDirectoryName(Path.GetFullPath(workbookOptions.FilePath)))));
                }
            }
        }
    }

    /// <summary>
    /// Plain immutable holder for an action's label, icon URI and task.
    /// </summary>
    internal class ExcelInjectedAction : InjectedAction
    {
        private readonly string _label;
        private readonly Task _execute;
        private readonly string _iconBrushUri;

        public ExcelInjectedAction(
            string label = "",
            string iconBrushUri = "",
            Task execute = null)
        {
            _label = label;
            _iconBrushUri = iconBrushUri;
            _execute = execute;
        }

        public override string Label => _label;

        public override string IconBrushUri => _iconBrushUri;

        public override Task Execute => _execute;
    }
}
