// Stand-in for the robot service's client API: the operations the designer calls on the local
// robot service (robot information, disconnecting from the server) and the callback it raises when
// the robot's connection to the server changes. The robot service implements them; nothing here
// answers them.
using System;
using System.Threading.Tasks;

namespace UiPath.Service.Api
{
    public partial interface IStudioOperations
    {
        /// <summary>The robot's information as the service holds it, without asking the server.</summary>
        Task<RobotInfo> GetRobotInfoCore(ClientProcessMessage message, System.Threading.CancellationToken ct = default);

        Task<RobotInfo> GetRobotInfo(ClientProcessMessage message);
    }

    public interface ISettingsOperations
    {
        /// <summary>The message carries the caller (the user host hands on its own caller's).</summary>
        Task DisconnectFromServer(Message message = null);

        Task<string> GetOrchestratorUrl();

        /// <summary>True when the robot connected to the server.</summary>
        Task<bool> ConnectToServer(ConnectToServerParameters parameters, System.Threading.CancellationToken ct = default);

        Task<string> GetMachineKey();

        Task<UiPath.Models.LogLevel> GetLogLevel();

        Task SetLogLevel(SetValueParameters<UiPath.Models.LogLevel> parameters);

        /// <summary>Whether the signed-in user may connect the robot to a server.</summary>
        Task<bool> IsCurrentUserAllowedToConnect();
    }

    public interface ICloudStatusCallback
    {
        event EventHandler<RobotInfoChangedArgs> CloudStatusChanged;

        /// <summary>The status last received; null until the first one arrives.</summary>
        RobotInfo LastStatus { get; }
    }

    public class RobotInfo
    {
        /// <summary>True while the robot is not connected to the server.</summary>
        public bool Offline { get; set; }

        /// <summary>The kind of licence the robot holds; null while it holds none.</summary>
        public RobotType? RobotType { get; set; }

        /// <summary>Why the robot holds no licence; null when it does.</summary>
        public Error LicenseException { get; set; }

        public bool OrchestratorMandatesLocalLicense { get; set; }

        public bool IsOrchestratorCommunityEdition { get; set; }
    }

    public class RobotInfoChangedArgs : EventArgs
    {
        public RobotInfoChangedArgs() : this(new RobotInfo())
        {
        }

        public RobotInfoChangedArgs(RobotInfo robotInfo)
        {
            RobotInfo = robotInfo;
        }

        public RobotInfo RobotInfo { get; set; }

        public bool Offline
        {
            get => RobotInfo.Offline;
            set => RobotInfo.Offline = value;
        }
    }

    public enum RobotType
    {
        NonProduction,
        Attended,
        Unattended,
        Development,
        Studio,
        StudioX,
        StudioPro,
        HeadlessProduction,
        HeadlessDevelopment
    }
}
