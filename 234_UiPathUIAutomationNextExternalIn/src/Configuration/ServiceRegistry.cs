/*
 * Registers the Excel, Word and PowerPoint integration services as singletons. Each factory lambda
 * resolves its dependencies from the register it is given. The Excel service gets a client
 * builder, and that builder gets the Excel integration factory. The Word and PowerPoint services
 * each get an async driver, the file system, external packages and their own client factory.
 */
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.ExternalIntegrations.Services;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Configuration;

internal static class ServiceRegistry
{
    public static void Register(IServiceRegister register)
    {
        register.RegisterSingleton<IExcelService>(r => new ExcelService(r.Get<IExcelClientBuilder>(), r.Get<IExternalPackagesService>()));
        register.RegisterSingleton<IExcelClientBuilder>(r => new ExcelClientBuilder(r.Get<IDriverService>(), r.Get<ITaggedLoggerFactory>(), r.Get<IExcelIntegrationFactory>()));
        register.RegisterSingleton<IExcelIntegrationFactory>(r => new ExcelIntegrationFactory(r.Get<ITaggedLoggerFactory>()));
        // The Word client factory and the PowerPoint client factory take no dependencies. The
        // Excel integration factory takes a tagged logger factory.
        register.RegisterSingleton<IWordClientFactory>(r => new WordClientFactory());
        register.RegisterSingleton<IWordService>(r => new WordService(
            r.Get<IDriverAsyncService>(),
            r.Get<IFileSystemService>(),
            r.Get<IExternalPackagesService>(),
            r.Get<IWordClientFactory>()));
        register.RegisterSingleton<IPowerPointClientFactory>(r => new PowerPointClientFactory());
        register.RegisterSingleton<IPowerPointService>(r => new PowerPointService(
            r.Get<IDriverAsyncService>(),
            r.Get<IFileSystemService>(),
            r.Get<IExternalPackagesService>(),
            r.Get<IPowerPointClientFactory>()));
    }
}
