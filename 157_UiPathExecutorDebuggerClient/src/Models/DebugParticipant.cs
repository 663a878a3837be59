/*
 * Describes one side of a debug session by the protocol version it speaks and its application
 * version, built through Create.
 */
using System;
using System.Reflection;

namespace UiPath.Executor.Debugger.Client.Models
{
    public class DebugParticipant
    {
        public Version ProtocolVersion { get; set; }
        public string ApplicationVersion { get; set; }

        public static DebugParticipant Create(Version protocolVersion)
        {
            // ApplicationVersion comes from the assembly containing this class, not from the
            // caller's assembly.
            return new DebugParticipant
            {
                ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                ProtocolVersion = protocolVersion
            };
        }
    }
}
