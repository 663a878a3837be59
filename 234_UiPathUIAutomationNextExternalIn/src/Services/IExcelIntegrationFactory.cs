/*
 * Declares a factory contract that creates an Excel design client.
 */
using UiPath.Excel.Activities.Design.Client;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal interface IExcelIntegrationFactory
{
    IExcelClient CreateExcelClient();
}
