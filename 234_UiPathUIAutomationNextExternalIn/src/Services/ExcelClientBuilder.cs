using UiPath.Excel;
using UiPath.Excel.Activities.Design.Client;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.GoogleSheets.Helpers;
using UiPath.Semantic.Activities.Services.GoogleSheets.Models;
#if EXCEL_UAD_ENABLED
using UiPath.UiAutomation.Contracts;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Logger;
#else
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
#endif

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services
{
    internal class ExcelClientBuilder : IExcelClientBuilder
    {
        private readonly IDriverService _driverService;
        private readonly ITaggedLoggerFactory _loggerFactory;
        private readonly IExcelIntegrationFactory _excelIntegrationFactory;

        public ExcelClientBuilder(
            IDriverService driverService,
            ITaggedLoggerFactory loggerFactory,
            IExcelIntegrationFactory excelIntegrationFactory)
        {
            _driverService = driverService;
            _loggerFactory = loggerFactory;
            _excelIntegrationFactory = excelIntegrationFactory;
        }

        public IExcelClientWrapper Create()
        {
            return new ExcelClientWrapper(
                _driverService,
                _loggerFactory,
                _excelIntegrationFactory);
        }
    }
}
