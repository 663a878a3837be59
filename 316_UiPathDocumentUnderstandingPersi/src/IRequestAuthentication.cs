using System;
using System.Threading.Tasks;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    ///     A marker interface to mark an authentication method
    /// </summary>
    internal interface IRequestAuthentication
    {
    }

    /// <summary>
    ///     Authentication method using the HTTP Robot Key header
    /// </summary>
    internal class RobotKeyAuthentication : IRequestAuthentication
    {
        /// <summary>
        /// The key is stored as given and may be null when no workflow runtime was available.
        /// </summary>
        public RobotKeyAuthentication(string robotKey)
        {
            RobotKey = robotKey;
        }

        public string RobotKey { get; }
    }

    /// <summary>
    ///     Authentication method using the HTTP BearerToken header
    /// </summary>
    internal class BearerTokenAuthentication : IRequestAuthentication
    {
        /// <summary>
        /// The bool tells the factory whether to fetch a fresh token. BearerToken.SendAsync passes
        /// false first and true only after a 401.
        /// </summary>
        public BearerTokenAuthentication(Func<bool, Task<string>> tokenFactory)
        {
            TokenFactory = tokenFactory;
        }

        public Func<bool, Task<string>> TokenFactory { get; }
    }
}
