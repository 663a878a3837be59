/*
 * Small option enums for workflows: log level, stop strategy, message-box buttons, path kind,
 * reference filter and error type.
 */
namespace UiPath.Core.Activities
{
    public enum CurentLogLevel
    {
        Trace, Info, Warn, Error, Fatal
    }

    public enum StopStrategy
    {
        Stop, Kill
    }

    /// <summary>
    /// The values are uint and don't follow declaration order: OkCancel is 1, YesNoCancel is 3 and
    /// YesNo is 4, while OkOnly shares 0 with Ok.
    /// </summary>
    public enum ButtonOptions : uint
    {
        Ok = 0,
        /// <summary>The later version's name of Ok.</summary>
        OkOnly = Ok,
        YesNo = 4,
        YesNoCancel = 3,
        OkCancel = 1
    }

    public enum PathType
    {
        File,
        Folder
    }

    public enum ReferenceFilterStrategy
    {
        StartsWith,
        Equals
    }

    public enum ErrorType
    {
        Business,
        Application
    }
}
