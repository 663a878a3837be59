/*
 * Builds a job-information object of a caller-chosen subtype from the robot runtime's running-job
 * data, reached through a runtime contract wrapper. Create<T> first reads process name, process
 * version and workflow name in one guarded call, and returns null if that yields no object. Robot
 * name and picture-in-picture mode are filled afterwards in separate calls, each tagged with its
 * own capability name. Those two fields keep their defaults unless those later calls run their
 * bodies.
 */
using System.IO;
using UiPath.Shared.Contracts;

namespace UiPath.Shared.Activities.Triggers;

public abstract class BaseJobInformation
{
    public string WorkflowName { get; set; }
    public string ProcessName { get; set; }
    public string ProcessVersion { get; set; }
    public string RobotName { get; set; }
    public PictureInPictureMode PictureInPictureMode { get; set; }

    internal static T Create<T>(RuntimeContract contract) where T : BaseJobInformation, new()
    {
        // Declared outside the lambda so the later capability-tagged calls can reuse the same
        // running-job object.
        UiPath.Robot.Activities.Api.IRunningJobInformation runtimeInfo = null;
        var result = contract.TryInvoke(c =>
        {
            runtimeInfo = c.UnSafe()?.RunningJobInformation;
            if (runtimeInfo == null)
            {
                return default;
            }

            // The workflow name drops both directory and extension, so a path ending in
            // "Flows\Main.xaml" gives "Main".
            return new T
            {
                ProcessName = runtimeInfo.ProcessName,
                ProcessVersion = runtimeInfo.ProcessVersion,
                WorkflowName = Path.GetFileNameWithoutExtension(runtimeInfo.WorkflowFilePath)
            };
        });
        // Both are checked because result can be null even when runtimeInfo was captured, and
        // runtimeInfo stays null if the first lambda never ran.
        if (result == null || runtimeInfo == null)
        {
            return default;
        }

        contract.With("RunningJobInformationV3")
            .TryInvoke(c => { result.RobotName = runtimeInfo.RobotName; });
        contract.With("RunningJobInformationV6")
            .TryInvoke(c =>
            {
                result.PictureInPictureMode = runtimeInfo.PictureInPictureMode.ToLocalPictureInPictureMode();
            });
        
        return result;
    }
    
}

internal static class PictureInPictureModeExtensions
{
    public static PictureInPictureMode ToLocalPictureInPictureMode(this Robot.Activities.Api.PictureInPictureMode pictureInPictureMode)
    {
        // Maps each runtime enum member to the local member of the same name; any other value
        // throws NotImplementedException.
        var convertedPictureInPictureMode = pictureInPictureMode switch
        {
            Robot.Activities.Api.PictureInPictureMode.Main => PictureInPictureMode.Main,
            Robot.Activities.Api.PictureInPictureMode.PictureInPictureSession => PictureInPictureMode
                .PictureInPictureSession,
            Robot.Activities.Api.PictureInPictureMode.PictureInPictureDesktop => PictureInPictureMode
                .PictureInPictureDesktop,
            _ => throw new System.NotImplementedException()
        };

        return convertedPictureInPictureMode;
    }
}
