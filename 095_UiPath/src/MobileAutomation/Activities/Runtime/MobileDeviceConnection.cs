using System.Activities;
using UiPath.MobileAutomation.Activities.Enums;
using UiPath.MobileAutomation.Telemetry;
using UiPath.Shared.Activities.ConnectionService.Contracts;

namespace UiPath.MobileAutomation.Activities.Runtime
{
    /// <summary>
    /// The open session on a device that the steps act on. The device connection that opens it (a
    /// device or a device farm driven over WebDriver) is not part of these sources.
    /// </summary>
    public interface IDeviceService
    {
    }

    /// <summary>
    /// The device connection that an enclosing connection scope opened, visible to the steps inside it
    /// as the workflow value named <see cref="ConnectionConstants.Connection"/>.
    /// </summary>
    public interface IMobileDeviceConnection
    {
        IDeviceService Session { get; }

        ITelemetryService TelemetryService { get; }

        ConnectionModel Model { get; }
    }

    /// <summary>
    /// What telemetry records of a connection.
    /// </summary>
    public class ConnectionModel
    {
        public PlatformNameEnum Platform { get; set; }

        public string DeviceName { get; set; }
    }

    /// <summary>
    /// Reads the enclosing device connection of a step; each value is null outside a connection.
    /// </summary>
    public static class MobileDeviceConnection
    {
        public static IDeviceService GetSessionData(ActivityContext context) => GetConnection(context)?.Session;

        public static ITelemetryService GetTelemetryService(ActivityContext context) => GetConnection(context)?.TelemetryService;

        public static ConnectionModel GetConnectionModel(ActivityContext context) => GetConnection(context)?.Model;

        private static IMobileDeviceConnection GetConnection(ActivityContext context)
        {
            var dataContext = context?.DataContext;
            return dataContext?.GetProperties()[ConnectionConstants.Connection]?.GetValue(dataContext) as IMobileDeviceConnection;
        }
    }
}
