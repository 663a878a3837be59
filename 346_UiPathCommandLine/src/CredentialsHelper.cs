/*
 * Exposes a static accessor for the attended robot password, which always returns null.
 */
using System.Security.Cryptography;

namespace UiPath.CommandLine
{
    public static class CredentialsHelper
    {
        public static string GetAttendedRobotPassword() => null;
    }
}
