/*
 * Writes each formatted entry to the console: errors print in red, warnings in yellow, and Info,
 * Debug and Verbose in the current color. Off entries are dropped.
 */
namespace UiPath.Driver.Shared.Logger;

using System;

internal class ConsoleLogWriter : ILogWriter
{
    public void WriteLog(LogEntry entry)
    {
        // The line includes the timestamp and process id prefix, as the file writer's lines do.
        var message = entry.GetFormattedString(true);
        switch (entry.Level)
        {
            case LogLevel.Error:
                {
                    WriteWithColor(message, ConsoleColor.Red);
                }

                break;
            case LogLevel.Warning:
                {
                    WriteWithColor(message, ConsoleColor.Yellow);
                }

                break;
            case LogLevel.Info:
            case LogLevel.Debug:
            case LogLevel.Verbose:
                {
                    Console.WriteLine(message);
                }

                break;
            case LogLevel.Off:
                break;
        }
    }

    private static void WriteWithColor(string message, ConsoleColor color)
    {
        Console.ForegroundColor = color;
        Console.WriteLine(message);
        // The color is set to white rather than restored to the earlier foreground, so later plain
        // lines print in white.
        Console.ForegroundColor = ConsoleColor.White;
    }
}
