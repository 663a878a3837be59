// Stand-in for the robot service's client API: where the per-user robot host of this installation
// is registered for the robot service. The service that reads it does not run here; the stand-in
// keeps the path in a file of the user's local application data.
using System;
using System.IO;

namespace UiPath.Service.Api
{
    public static class Communication
    {
        private const string UserHostExecutable = "UiPath.Service.UserHost.exe";

        /// <summary>The file that holds the registered user host's path.</summary>
        public static string RegistrationFile => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UiPath", "UserHostPath.txt");

        /// <summary>Registers the user host beside the running program.</summary>
        public static void RegisterUserHostPath()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(RegistrationFile));
            File.WriteAllText(RegistrationFile, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UserHostExecutable));
        }

        public static void UnregisterUserHostPath()
        {
            if (File.Exists(RegistrationFile))
            {
                File.Delete(RegistrationFile);
            }
        }
    }
}
