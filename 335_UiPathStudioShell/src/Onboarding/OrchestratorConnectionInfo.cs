/*
 * An immutable pair of connection URL and machine key with value equality. Two instances are equal
 * when both strings match exactly and case-sensitively. The hash code is the sum of the two string
 * hashes, so equal instances hash alike.
 */
using System;

namespace UiPath.Studio.Shell.Onboarding
{
    public sealed class OrchestratorConnectionInfo : IEquatable<OrchestratorConnectionInfo>
    {
        public string ConnectionUrl { get; }
        public string MachineKey { get; }
        public OrchestratorConnectionInfo(string connectionUrl, string machineKey)
        {
            ConnectionUrl = connectionUrl;
            MachineKey = machineKey;
        }
        public bool Equals(OrchestratorConnectionInfo other)
        {
            return other != null
                && ConnectionUrl == other.ConnectionUrl
                && MachineKey == other.MachineKey;
        }
        public override bool Equals(object obj)
        {
            // An object of another type casts to null, which the typed Equals turns into false.
            return Equals(obj as OrchestratorConnectionInfo);
        }
        public override int GetHashCode()
        {
            return ConnectionUrl.GetHashCode()
                + MachineKey.GetHashCode();
        }
    }
}
