using System.Collections.Generic;
using UiPath.MobileAutomation.Activities.Runtime;

namespace UiPath.MobileAutomation.Telemetry
{
    /// <summary>
    /// A tracked operation: its name and the properties recorded with it.
    /// </summary>
    public class OperationData<TData>
    {
        public OperationData(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Marks the operation as one that a running workflow performed.
        /// </summary>
        public OperationData<TData> FromRuntime()
        {
            Properties["Source"] = "Runtime";
            return this;
        }

        /// <summary>
        /// Records the device connection the operation ran on; without one, nothing is added.
        /// </summary>
        public OperationData<TData> WithConnection(ConnectionModel connection)
        {
            if (connection != null)
            {
                Properties["Platform"] = connection.Platform.ToString();
                Properties["DeviceName"] = connection.DeviceName;
            }

            return this;
        }
    }

    /// <summary>
    /// The kind of operations that a running workflow performs (as opposed to the designer's).
    /// </summary>
    public sealed class RuntimeData
    {
        private RuntimeData()
        {
        }
    }

    /// <summary>
    /// Sends tracked operations; the device connection hands it in.
    /// </summary>
    public interface ITelemetryService
    {
        void TrackOperation<TData>(OperationData<TData> operation);
    }
}
