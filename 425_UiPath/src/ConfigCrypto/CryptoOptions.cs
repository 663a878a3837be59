/*
 * CommandLineParser fills these options, which choose encryption or decryption, the JSON file to
 * read, where to write the result, extra keys to process and where the signing settings sit in
 * that file.
 */
using CommandLine;

namespace UiPath.ConfigCrypto
{
    public class CryptoOptions
    {
        [Option("pe", Default = false, HelpText = "Encrypt appsettings file")]
        public bool Pe { get; set; }

        [Option("de", Default = false, HelpText = "Decrypt appsettings file")]
        public bool De { get; set; }

        [Option('f', "configfile", Required = false, Default = "appsettings.Production.json", HelpText = "appsettings file path and name")]
        public string Filename { get; set; }

        private string _outputFile;

        [Option('o', "output", Required = false, HelpText = "Output encrypted file path and name if different than config file")]
        public string OutputFile 
        { 
            // A blank or unset output falls back to Filename, so by default the input file is
            // rewritten in place.
            get => string.IsNullOrWhiteSpace(_outputFile) ? Filename : _outputFile;
            set => _outputFile = value; 
        }

        /// <summary>
        /// Given as "A.B, C", the value is split on commas and trimmed by CryptoHandler, then added
        /// after its default keys.
        /// </summary>
        [Option('k', "keys", Required = false, HelpText = "Comma delimited config keys to encrypt/decrypt")]
        public string ConfigKeys { get; set; }

        [Option("signing-settings", Required = false, Default = "AppSettings.SigningCredentialSettings", HelpText = "Path to the signing credential settings")]
        public string SigningSettingsPath { get; set; } = "AppSettings.SigningCredentialSettings";
    }
}
