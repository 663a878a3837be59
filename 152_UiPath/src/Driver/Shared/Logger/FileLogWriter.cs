/*
 * Appends formatted log entries to one file per day in a configured directory. The constructor
 * fills in defaults: the assembly name for the file and the temp folder for the directory. It then
 * resolves the full path and creates the directory. Each write opens that day's file in append
 * mode, writes one line and closes it. Failures in setup or writing are swallowed.
 */
namespace UiPath.Driver.Shared.Logger;

using System;
using System.IO;
using System.Reflection;
using System.Text;

internal class FileLogConfiguration
{
    public string FileName { get; set; } = string.Empty;

    public string LogPath { get; set; } = string.Empty;
}

internal class FileLogWriter : ILogWriter
{
    private FileLogConfiguration _fileLogConfig;

    public FileLogWriter() : this(new FileLogConfiguration())
    {
    }

    /// <summary>
    /// This stays empty if setup throws before Path.GetFullPath. Path.Combine then yields the bare
    /// file name, which resolves against the current directory.
    /// </summary>
    private string _fullLogPath = string.Empty;

    public FileLogWriter(FileLogConfiguration fileLogConfig)
    {
        _fileLogConfig = fileLogConfig;

        try
        {
            if (string.IsNullOrWhiteSpace(_fileLogConfig.FileName))
            {
                _fileLogConfig.FileName = Assembly.GetExecutingAssembly().GetName().Name ?? string.Empty;
            }

            if (string.IsNullOrEmpty(_fileLogConfig.LogPath))
            {
                _fileLogConfig.LogPath = Path.GetTempPath();
            }

            _fullLogPath = Path.GetFullPath(_fileLogConfig.LogPath);

            if (!Directory.Exists(_fullLogPath))
            {
                Directory.CreateDirectory(_fullLogPath);
            }
        }
        catch (Exception)
        {
            // writing to file not working, silently do nothing
        }
    }

    public void WriteLog(LogEntry entry)
    {
        try
        {
            using var sw = new StreamWriter(GetLogStream(), Encoding.UTF8);
            sw.WriteLine(entry.GetFormattedString(addTimestampAndPid: true));
        }
        catch (Exception)
        {
            // writing to file not working, silently do nothing
        }
    }

    private string GetLogFileName()
    {
        // The date is read at each write, so a long-running process starts a new
        // yyyy-MM-dd_Name.log file after local midnight.
        var fileName = $"{DateTime.Now:yyyy-MM-dd}_{_fileLogConfig.FileName}.log";
        return Path.Combine(_fullLogPath, fileName);
    }

    private FileStream GetLogStream()
    {
        return new FileStream(GetLogFileName(), FileMode.Append, FileAccess.Write);
    }
}
