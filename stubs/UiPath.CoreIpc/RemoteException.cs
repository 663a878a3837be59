// Stand-in for the IPC library's error of a failed remote call.
using System;

namespace UiPath.CoreIpc
{
    /// <summary>
    /// The server's call failed; the message names the server's exception.
    /// </summary>
    public class RemoteException : Exception
    {
        public RemoteException(string message, string type = null) : base(message)
        {
            Type = type;
        }

        /// <summary>The full name of the server's exception type, when the reply names it.</summary>
        public string Type { get; }

        /// <summary>Whether the server's exception was of the type (by its full name).</summary>
        public bool Is<TException>() where TException : Exception => Type == typeof(TException).FullName;
    }
}
