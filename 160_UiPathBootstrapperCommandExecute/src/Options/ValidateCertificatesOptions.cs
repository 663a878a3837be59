/*
 * Verb validateCertificates. Each check runs only when its input is given, and a trust thumbprint
 * takes precedence over a website name. Results go to the required output file as JSON.
 */
using CommandLine;

namespace UiPath.Bootstrapper.CommandExecuter.Options
{
    [Verb("validateCertificates", HelpText = "Validates that a specified certificate has signing capability.")]
    class ValidateCertificatesOptions : OptionsBase
    {
        [Option('s', "signingCertificateThumbprint", Required = false, HelpText = "The thumbprint of the certificate on which to perform signing validation")]
        public string SigningCertificateThumbprint { get; set; }

        [Option('t', "trustCertificateThumbprint", Required = false, HelpText = "The thumbprint of the certificate on which to perform trust validation")]
        public string TrustCertificateThumbprint { get; set; }

        /// <summary>
        /// Used only when no trust thumbprint is given.
        /// </summary>
        [Option('w', "websiteName", Required = false, HelpText = "The name of the website from which to determine the certificate on which to perform trust validation")]
        public string WebsiteName { get; set; }

        [Option('o', "outputFile", Required = true, HelpText = "Path to output message file")]
        public string OutputFile { get; set; }
    }
}
