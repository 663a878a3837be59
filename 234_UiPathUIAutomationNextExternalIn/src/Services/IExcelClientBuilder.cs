/*
 * Declares the builder contract whose Create returns a disposable Excel client wrapper.
 */
namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal interface IExcelClientBuilder
{
    IExcelClientWrapper Create();
}
