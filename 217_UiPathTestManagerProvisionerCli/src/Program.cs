using System.CommandLine;
using System.CommandLine.Builder;
using System.CommandLine.Parsing;
using System.IO.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Internal;
using UiPath.TestManager.Provisioner.Cli.Commands;
using UiPath.TestManager.Provisioner.Cli.Commands.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Extensions;
using UiPath.TestManager.Provisioner.Cli.Migrations;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Parameters;
using UiPath.TestManager.Provisioner.Cli.Services;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Extensions.Obfuscator;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Configuration;
using UiPath.TestManagementHub.Configuration.Encryption;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.Platform.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManager.Provisioner.Cli;

/// <summary>
/// The provisioning tool: install, update, database, feature, register, encryptor and obfuscator
/// commands, with the global --language option. The exit code is 0 or the error code.
/// </summary>
public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        await using var services = CreateServices();
        return await BuildParser(services).InvokeAsync(args);
    }

    public static ServiceProvider CreateServices() => new ServiceCollection()
        .AddLogging()
        .AddHttpClient()
        .AddAutoMapper()
        .AddCommands()
        .AddSingleton<IFileSystem, FileSystem>()
        .AddSingleton<IAppSettingsService, AppSettingsService>()
        .AddSingleton<IAppSettingsEncryptionFactory, AppSettingsEncryptionFactory>()
        .AddSingleton<IAppSettingsEncryptionService, AppSettingsEncryptionService>()
        .AddSingleton<SelfEncryptionProvider>()
        .AddSingleton<SimpleObfuscatorService>()
        .AddSingleton<IEncryptorService, EncryptorService>()
        .AddSingleton<IFileService, FileService>()
        .AddSingleton<IDatabaseUtils, DatabaseUtils>()
        .AddSingleton<IDatabaseService, DatabaseService>()
        .AddSingleton<IFeatureService<SqlFullTextSearchFeatureCommandParameters>, SqlFullTextSearchFeatureService>()
        .AddSingleton<IFeatureService<IdentityResources_21_4_FeatureCommandParameters>, IdentityResources_21_4_FeatureService>()
        .AddSingleton<IOperationContextAccessor, OperationContextAccessor>()
        .AddSingleton<ISystemClock, SystemClock>()
        .AddSingleton<IPlatformCache, PlatformCache>()
        .AddSingleton<IIdentityServerApi, IdentityServerApi>()
        .AddSingleton<ITaskCaptureService, TaskCaptureService>()
        .AddSingleton<IKeyProvider, ConfigFileKeyProvider>()
        .AddSingleton<IDataProtector, DefaultDataProtector>()
        .AddSingleton<IInitialConfigurationMigration, InitialConfigurationMigration>()
        .AddSingleton<ITestManagerMigrationRunner, TestManagerMigrationRunner>()
        .AddSingleton<IInstallService, InstallService>()
        .AddSingleton<IUpdateService, UpdateService>()
        .BuildServiceProvider();

    public static Parser BuildParser(IServiceProvider services)
    {
        var rootCommand = new RootCommand("Installs, updates and configures Test Manager.");
        rootCommand.AddGlobalOption(new Option(new[] { "--language", "--lang" }, "The culture id (LCID) of the language of the messages.")
        {
            Argument = new Argument<int>()
        });

        foreach (var commandType in new[]
                 {
                     typeof(InstallCommand), typeof(UpdateCommand), typeof(DatabaseCommand), typeof(FeatureCommand),
                     typeof(RegisterCommand), typeof(EncryptorCommand), typeof(ObfuscatorCommand)
                 })
        {
            rootCommand.AddCommand(((ICommandProvider)services.GetRequiredService(commandType)).GetCommand());
        }

        var builder = new CommandLineBuilder(rootCommand).UseDefaults();
        builder.AddLanguageHandler();
        return builder.Build();
    }
}
