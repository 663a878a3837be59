using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services.CommandLine;

/// <summary>
/// Specialized command line parser, supporting a key-argument format.
/// 
/// Format options:
/// * app.exe [url],
/// * app.exe [command] [parameter],
/// * app.exe [command].
/// </summary>
internal class CommandLineParser
{
    private readonly IDictionary<string, CommandEntryContext> _commands;

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandLineParser"/> class.
    /// </summary>
    /// <param name="commands">A dictionary of registered commands.</param>
    public CommandLineParser(IDictionary<string, CommandEntryContext> commands)
    {
        // Copies the dictionary so later changes by the caller do not affect parsing.
        _commands = new Dictionary<string, CommandEntryContext>(commands);
    }

    /// <summary>
    /// Parses the given list of command line arguments.
    /// </summary>
    /// <param name="args">The arguments to parse.</param>
    /// <returns>If the parse operation was successful.</returns>
    public bool Parse(params string[] args)
    {
        // No arguments counts as success, so CommandLineInvoked still fires.
        if (args.Length == 0)
        {
            return true;
        }

        // A single argument containing "://" is tried as a protocol URL before regular command
        // parsing.
        if (RunProtocolHandler(args))
        {
            return true;
        }

        return HandleCommandLineArgs(args);
    }

    private bool RunProtocolHandler(IReadOnlyList<string> args)
    {
        // Check if this is a protocol handler command, that should take the entire single argument.
        if (args.Count != 1)
        {
            return false;
        }

        string url = args[0];
        if (!url.Contains("://"))
        {
            return false;
        }

        // SingleOrDefault throws if more than one registered prefix matches the URL.
        var command = _commands.SingleOrDefault(x => x.Key.EndsWith("://") && url.StartsWith(x.Key));
        var context = command.Value;
        // An unmatched URL falls through to regular parsing, which rejects it unless it is a
        // command.
        if (context?.Handler == null)
        {
            return false;
        }
        
        context.Handler.Invoke(url);
        return true;
    }

    private bool HandleCommandLineArgs(IReadOnlyList<string> args)
    {
        // Handlers are collected first and run only after every argument validates.
        var commandsToRun = new List<(Action<string> handler, string parameter)>();

        for (int i = 0; i < args.Count; i++)
        {
            // If one of the input args doesn't have the requested associated parameter - than it's not a match.
            if (args.Count <= i)
            {
                return false;
            }

            string command = args[i].GetCommandLineParameter();

            // Lookup the registered command.
            if (!_commands.TryGetValue(command, out var context))
            {
                return false;
            }

            if (context.HasParameter)
            {
                // If the current command requires a parameter - but there isn't one - this is a misuse of the app.
                if (args.Count <= i + 1)
                {
                    return false;
                }

                // Pre-incrementing i consumes the parameter, so it is never read as a command.
                commandsToRun.Add((context.Handler, args[++i]));
            }
            else
            {
                // Flag commands receive "true" as their parameter.
                commandsToRun.Add((context.Handler, "true"));
            }
        }

        // Handlers run in argument order, so a repeated command keeps its last value.
        foreach (var command in commandsToRun)
        {
            command.handler.Invoke(command.parameter);
        }

        return true;
    }
}
