/*
 * Asks an external command-line executable in a given folder to check certificates, then reads its
 * answer back as JSON. Each public method builds a "validateCertificates" argument string holding
 * a certificate thumbprint and a fresh temp output path. It runs the executable through
 * RunCommandExecuter, waits for the process to end, then deserializes the file the executable
 * wrote into a CommandExecuterResponse. The executable must have written that file before it
 * exits, because the file is read straight after the wait and File.ReadAllText throws if it is
 * missing.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace UiPath.Bootstrapper.UI.CommandExecuter
{
    /// <summary>
    /// Newtonsoft.Json fills this from the output file by matching property names, so renaming a
    /// property changes which JSON key it reads.
    /// </summary>
    public class CommandExecuterResponse
    {
        public bool CertificateSingingOk { get; set; }
        public bool CertificateTrustOk { get; set; }
        public string WebsiteCertificateThumbprint { get; set; }
        public string CertificateTrustWarnDetails { get; set; }
        public bool CertificatePrivateKeyOk { get; set; }
    }

    public class CommandExecuterWrapper
    {
        public CommandExecuterResponse ValidateFirstInstallSSLCertificate(X509Certificate2 certificate, string commandExecuterLocation)
        {
            // Removes spaces from the thumbprint. A null certificate or thumbprint gives null, and
            // the "-t" flag is then followed by nothing.
            string thumbprint = certificate?.Thumbprint?.Replace(" ", "");
            // A new GUID on each call keeps repeated or concurrent runs from sharing one output
            // file.
            string outputFile = Path.Combine(Path.GetTempPath(), $"output_{Guid.NewGuid()}.txt");

            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append($"validateCertificates ");
            stringBuilder.Append($"-t " + thumbprint + " ");
            stringBuilder.Append($"-o \"" + outputFile + "\" ");

            // Blocks until the executable has exited, so the output file is complete when it is
            // read on the next line.
            RunCommandExecuter(commandExecuterLocation, stringBuilder.ToString());

            return JsonConvert.DeserializeObject<CommandExecuterResponse>(File.ReadAllText(outputFile));
        }

        public CommandExecuterResponse ValidateFirstInstallSigningCertificate(X509Certificate2 certificate, string commandExecuterLocation)
        {
            string thumbprint = certificate?.Thumbprint?.Replace(" ", "");
            string outputFile = Path.Combine(Path.GetTempPath(), $"output_{Guid.NewGuid()}.txt");

            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append($"validateCertificates ");
            // The same call as the SSL check, but with the "-s" flag in place of "-t".
            stringBuilder.Append($"-s " + thumbprint + " ");
            stringBuilder.Append($"-o \"" + outputFile + "\" ");

            RunCommandExecuter(commandExecuterLocation, stringBuilder.ToString());

            return JsonConvert.DeserializeObject<CommandExecuterResponse>(File.ReadAllText(outputFile));
        }

        public CommandExecuterResponse ValidateUpgradeCertificates(X509Certificate2 certificate, string orchestratorWebsiteName, string commandExecuterLocation)
        {
            string thumbprint = certificate?.Thumbprint?.Replace(" ", "");
            string outputFile = Path.Combine(Path.GetTempPath(), $"output_{Guid.NewGuid()}.txt");

            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append($"validateCertificates ");
            stringBuilder.Append($"-s " + thumbprint + " ");
            // The website name is wrapped in quotes and its inner quotes are escaped, so a name
            // with spaces or quotes stays one argument.
            stringBuilder.Append($"-w \"" + EscapeQuotes(orchestratorWebsiteName) + "\" ");
            stringBuilder.Append($"-o \"" + outputFile + "\" ");

            RunCommandExecuter(commandExecuterLocation, stringBuilder.ToString());

            return JsonConvert.DeserializeObject<CommandExecuterResponse>(File.ReadAllText(outputFile));
        }

        /// <summary>
        /// Turns each double quote into a backslash followed by a quote, so ab"c becomes ab\"c. A
        /// null value stays null.
        /// </summary>
        private static string EscapeQuotes(string value) => value?.Replace("\"", "\\\"");

        private int RunCommandExecuter(string commandExecuterLocation, string arguments)
        {
            using (Process process = new Process())
            {
                // The executable's file name is fixed, and commandExecuterLocation only names the
                // folder that holds it.
                process.StartInfo.FileName = Path.Combine(commandExecuterLocation, "UiPath.Bootstrapper.CommandExecuter.exe");
                process.StartInfo.Arguments = arguments;

                //in order to be admin
                process.StartInfo.UseShellExecute = true;
                // When UseShellExecute is true, redirection must stay off or Start throws. Results
                // reach the caller only through the -o file.
                process.StartInfo.RedirectStandardError = false;
                process.StartInfo.RedirectStandardOutput = false;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                process.Start();
                process.WaitForExit();

                return process.ExitCode;
            }
        }
    }
}
