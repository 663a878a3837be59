using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Design.ApiRegistration;
using UiPath.Activities.Contracts.Services;

namespace UiPath.Excel.Activities.Design.Services
{
    internal class ExcelWorkbookService : WorkbookService
    {
        private readonly Lazy<IDesignTimePropertySettingsGetter> _designTimePropertySettingsGetter;

        public ExcelWorkbookService()
        {
            // The settings API is resolved only when a workbook is first opened.
            _designTimePropertySettingsGetter = new Lazy<IDesignTimePropertySettingsGetter>(
                () => StudioApiRegistry.GetApi<DesignTimeGetProjectSettingsApiRegistration>());
        }

        public ExcelWorkbookService(
            IDesignTimePropertySettingsGetter designTimePropertySettingsGetter)
        {
            _designTimePropertySettingsGetter = new Lazy<IDesignTimePropertySettingsGetter>(
                () => designTimePropertySettingsGetter);
        }

        public override void OpenWorkbook(string path, string editPassword, string password)
        {
            var wa = new WorkbookArguments
            {
                CreateNew = false,
                EditPassword = editPassword,
                Password = password,
                Path = path,
                CloseWorkbook = false,
                Visible = true
            };

            // We intentionally call OpenWorkbook in a Task because OpenWorkbook can end up invoking
            // nested message loops via Excel dependencies. This would cause a deadlock if it were to
            // happen on the same thread and would block our application (e.g. the row dropped in
            // the excelsheet activity designer).
            // Note that this is a fire and forget process because we don't want to wait for the window
            // to be closed by the user too.
            var originalSynchronizationContext = SynchronizationContext.Current;

            // don't start a task if the SynchronizationContext is null - OpenWorkbook will not block this thread then
            if (originalSynchronizationContext is null)
            {
                OpenWorkbook(wa);
            }
            else
            {
                Task.Run(() =>
                {
                    try
                    {
                        OpenWorkbook(wa);
                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown on the original context so it surfaces on the
                        // UI thread instead of being lost on the pool thread.
                        originalSynchronizationContext.Post(_ => throw ex, default);
                    }
                });
            }
        }

        public override bool IsTypeCompatible(Type requestedType)
        {
            return ExcelTypesCompatibilityRules.IsTypeCompatibleWithExcel(requestedType);
        }

        public override Type ExcelValueType => typeof(ExcelValue);

        private void OpenWorkbook(WorkbookArguments wa)
        {
            // Disposing the wrapper after activation does not close the workbook, because
            // CloseWorkbook is false in the arguments.
            using (var wrapper = DesignTimeExcelWrapperFactory.Instance.OpenWorkbook(wa, _designTimePropertySettingsGetter.Value.GetExcelStartOptionsAtDesignTime()))
            {
                wrapper.ActivateWindow();
            }
        }
    }
}
