/*
 * Builds a "feature" command whose two subcommands, "sql-fulltext-search" and
 * "identity-resources-21-4", both route to one generic handler. Each subcommand's parameters type
 * fixes T, and T decides which IFeatureService<T> is resolved when the command runs. The parsed
 * action then picks enable, disable or try-enable-with-fallback on that service, and failures
 * become error-code return values.
 */
using System;
using System.CommandLine;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManager.Provisioner.Cli.Commands.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Commands.Options;
using UiPath.TestManager.Provisioner.Cli.Parameters;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

namespace UiPath.TestManager.Provisioner.Cli.Commands;

public class FeatureCommand : ICommandProvider
{
    private readonly IServiceProvider _serviceProvider;

    public FeatureCommand(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }
    
    public System.CommandLine.Command GetCommand()
    {

        // This single argument instance is attached to both subcommands, and its suggestions are
        // every FeatureAction name.
        var actionArgument = new Argument("action")
                               .AddSuggestions(Enum.GetNames(typeof(FeatureAction)));


        var optionFeatureSettingsPath = new Option(
            aliases: new[] { "--featureSettingsPath", "-fsp" },
            description: "Read/Write feature settings from this path"
        )
        { Argument = new Argument<string>(), IsRequired = false };


        // The app settings path is optional for sql-fulltext-search, which alone gets the
        // connection-string and feature settings options, but required for
        // identity-resources-21-4.
        var command = new System.CommandLine.Command("feature")
                        .WithCommand(new System.CommandLine.Command("sql-fulltext-search")
                                         .WithAppSettingsPath(required: false)
                                         .WithConnectionString()
                                         .WithConnectionStringFile()
                                         .WithOption(optionFeatureSettingsPath)
                                         .WithArgument(actionArgument)
                                         .WithAsyncHandler<SqlFullTextSearchFeatureCommandParameters>(HandleFeatureCommandAsync))
                        .WithCommand(new System.CommandLine.Command("identity-resources-21-4")
                                         .WithAppSettingsPath(required: true)
                                         .WithIdentityInstallationToken()
                                         .WithArgument(actionArgument)
                                         .WithAsyncHandler<IdentityResources_21_4_FeatureCommandParameters>(HandleFeatureCommandAsync));

        return command;
    }


    private async Task<int> HandleFeatureCommandAsync<T>(T parameters) where T : IFeatureCommandParameters
    {

        // The service is resolved on each call. If none is registered for T, GetService returns
        // null, the call below throws, and the general catch reports ERR_UNCAUGHT.
        var featureService = _serviceProvider.GetService<IFeatureService<T>>();
        try
        {
            // An action outside the three handled values throws ArgumentOutOfRangeException, which
            // also ends as ERR_UNCAUGHT.
            var result = parameters.Action switch
            {
                FeatureAction.Enable =>
                    await featureService!.EnableAsync(parameters),
                FeatureAction.Disable =>
                    await featureService!.DisableAsync(parameters),
                FeatureAction.TryEnableWithFallback =>
                    await featureService!.TryEnableWithFallbackAsync(parameters),
                _ => throw new ArgumentOutOfRangeException()
            };

            return result;
        }
        catch (ErrorCodeException ex)
        {
            return ex.WriteOutputAndReturn();
        }
        catch (Exception ex)
        {
            // The message is printed first so the underlying cause still reaches the console
            // behind the generic code.
            Console.WriteLine($"Uncaught exception: {ex.Message}.");
            return new ErrorCodeException(ErrorCodes.ERR_UNCAUGHT).WriteOutputAndReturn();
        }
    }

}
