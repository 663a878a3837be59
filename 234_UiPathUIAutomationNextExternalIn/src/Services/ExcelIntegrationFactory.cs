/*
 * Builds Excel clients that load their office integration components from an OfficeIntegration
 * folder next to the running assembly, with window activation on session start and close turned
 * off, no minimizing after reads, and key-value ranges enabled. Creation failures are logged and
 * turned into a null result instead of an exception.
 */
using System;
using System.IO;
using System.Reflection;
using UiPath.UIAutomationNext.Logger;
using UiPath.Excel;
using UiPath.Excel.Activities.Design.Client;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal class ExcelIntegrationFactory : IExcelIntegrationFactory
{
    private readonly ITaggedLogger _logger;
    private readonly string _executingAssemblyDirectory;

    public ExcelIntegrationFactory(ITaggedLoggerFactory loggerFactory)
    {
        _logger = loggerFactory.Create<ExcelIntegrationFactory>();
        _executingAssemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    }

    public IExcelClient CreateExcelClient()
    {
        try
        {
            return ExcelClient.Create(new ExcelClientSettings
            {
                OfficeIntegrationDir = Path.Combine(_executingAssemblyDirectory, "OfficeIntegration"),
                ActivateWindowOnStartSession = false,
                ActivateWindowOnCloseSession = false,
                MinimizeWindowAfterRead = false,
                EnableKeyValueRanges = true
            });
        }
        catch (Exception ex)
        {
            _logger.Exception(ex);
            // Callers must cope with a null client; the wrapper's Write checks for it and returns
            // false.
            return null;
        }
    }
}
