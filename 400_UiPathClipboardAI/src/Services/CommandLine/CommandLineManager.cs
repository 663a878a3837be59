/*
 * Turns startup arguments into one shared CommandLineData object. The constructor registers each
 * command name with a handler in a CommandLineParser. Parse hands the arguments to that parser,
 * which calls the matching handlers, and each handler checks its value and sets a field of _data.
 * CommandLineInvoked is raised only when the parser accepts the arguments. Because _data is
 * created once and never reset, values from an earlier Parse call stay unless a later argument
 * overwrites them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services.CommandLine;

/// <summary>
/// Command line argumets manager.
/// Handles command line arguments given on the application startup.
/// </summary>
internal class CommandLineManager : ICommandLineManager, ICommandLineDataProvider
{
    private readonly CommandLineParser _commandLineParser;
    /// <summary>
    /// This is the same instance that Data returns and that every raised event carries, so all of
    /// them share later changes.
    /// </summary>
    private readonly CommandLineData _data = new CommandLineData();

    public CommandLineManager()
    {
        // Each argument is looked up after GetCommandLineParameter. The key ending in "://" also
        // matches a single argument that starts with it. Entries with HasParameter false receive
        // "true" as their value.
        _commandLineParser = new CommandLineParser(
            new Dictionary<string, CommandEntryContext>
            {
                { "copy", new CommandEntryContext { Handler = OnCopy } },
                { "paste", new CommandEntryContext { Handler = OnPaste } },
                { "copy-as", new CommandEntryContext { Handler = OnCopyAs } },
                { "skip-tutorial", new CommandEntryContext { Handler = OnSkipTutorial } },
                { "lang", new CommandEntryContext { Handler = OnLanguage } },
                { "uipath-clipboard-ai://", new CommandEntryContext { Handler = OnOidcCallback } },
                { "background", new CommandEntryContext { Handler = OnBackgroundStart, HasParameter = false } },
                { "mode", new CommandEntryContext { Handler = OnModeStart } },
                { "integration-config-file", new CommandEntryContext { Handler = OnIntegratedFileConfigStart } },
                { "disable-ui", new CommandEntryContext { Handler = OnDisableUI, HasParameter = false } },
                { "du-project-id", new CommandEntryContext { Handler = OnDUProjectId } }
            });
    }

    /// <summary>
    /// Occurs when the app receives some command line args.
    /// </summary>
    public event EventHandler<CommandLineEventArgs> CommandLineInvoked;

    /// <summary>
    /// Gets the command line arguments data.
    /// </summary>
    public ICommandLineData Data => _data;

    /// <summary>
    /// Parses the given command line arguments.
    /// </summary>
    /// <param name="args">The command line arguments to parse.</param>
    public bool Parse(IEnumerable<string> args)
    {
        // The parser fails on an unknown command or a missing value before it runs any handler, so
        // a failed call leaves _data unchanged. An empty list succeeds.
        if (!_commandLineParser.Parse(args.ToArray()))
        {
            return false;
        }

        CommandLineInvoked?.Invoke(this, new CommandLineEventArgs(Data));
        return true;
    }

    private void OnSkipTutorial(string value)
    {
        // bool.TryParse accepts "true" or "false" in any letter case. Other text, such as "yes",
        // leaves SkipTutorial as it was.
        if (!bool.TryParse(value, out bool skipTutorial))
        {
            return;
        }

        _data.SkipTutorial = skipTutorial;
    }

    private void OnCopy(string copySource)
    {
        // The extension chooses the field. A path such as data.txt, ending in neither .csv nor
        // .json, is ignored.
        if (copySource.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
        {
            _data.CopyFromCsvPath = copySource;
        }

        if (copySource.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
        {
            _data.CopyFromJsonPath = copySource;
        }
    }

    private void OnPaste(string pasteDestination)
    {
        // Uses the same extension rule as OnCopy.
        if (pasteDestination.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
        {
            _data.PasteToCsvPath = pasteDestination;
        }

        if (pasteDestination.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
        {
            _data.PasteToJsonPath = pasteDestination;
        }
    }

    private void OnModeStart(string mode)
    {
        // Case is ignored. Text that fails to parse leaves the mode unchanged.
        if (!Enum.TryParse(mode, true, out OperationMode operationMode))
        {
            return;
        }

        _data.OperationMode = operationMode;
    }

    private void OnDUProjectId(string value)
    {
        _data.DUProjectId = value;
    }

    private void OnDisableUI(string value)
    {
        // The parser passes "true" for this parameterless command, and the value is not read.
        _data.DisableUI = true;
    }

    private void OnBackgroundStart(string value)
    {
        _data.IsBackground = true;
    }

    private void OnOidcCallback(string oidcCallbackUrl)
    {
        // Receives the whole argument when it begins with the registered scheme prefix.
        _data.OidcCallbackUri = oidcCallbackUrl;
    }

    private void OnCopyAs(string copyAs)
    {
        _data.CopyAs = copyAs;
    }

    private void OnIntegratedFileConfigStart(string configFile)
    {
        if (string.IsNullOrEmpty(configFile))
        {
            return;
        }

        // Surrounding quotes are removed, so "\"cfg.json\"" becomes cfg.json before the existence
        // check.
        configFile = configFile.Trim('"');
        if (!File.Exists(configFile))
        {
            return;
        }

        // A read or JSON exception, or a file that deserializes to null, leaves IntegrationConfig
        // as it was.
        try
        {
            var data = JsonConvert.DeserializeObject<UIAIntegrationConfig>(File.ReadAllText(configFile));
            if (data == null)
            {
                return;
            }

            _data.IntegrationConfig = data;
        }
        catch (Exception)
        {
        }
    }

    private void OnLanguage(string language)
    {
        try
        {
            // An unrecognized name throws, and the catch sets UICulture to null instead of keeping
            // the earlier value.
            var cultureInfo = CultureInfo.GetCultureInfo(language);
            _data.UICulture = cultureInfo;
        }
        catch (Exception)
        {
            _data.UICulture = null;
        }
    }
}
